using System;
using System.Linq;
using System.Linq.Expressions;
using Overboard.Linq;

namespace Overboard.Linq.Example
{
  /// <summary>
  /// A product whose marked members a query provider could not translate on its own.
  /// </summary>
  public class Product
  {
    static readonly Expression<Func<Product, decimal>> GrossExpression = p => p.Net * 1.2m;
    static readonly Expression<Func<decimal, decimal, decimal>> DiscountExpression = (price, percent) => price - price * percent / 100;
    static readonly Expression<Func<Product, decimal, bool>> CostsMoreThanExpression = (p, limit) => p.Gross > limit;

    /// <summary>Gets or sets the name.</summary>
    public string Name { get; set; }

    /// <summary>Gets or sets the price before tax.</summary>
    public decimal Net { get; set; }

    /// <summary>Gets the price with tax.</summary>
    [MapToExpression("GrossExpression")]
    public decimal Gross { get { return Net * 1.2m; } }

    /// <summary>Gets the shelf label, mapped in the query with SetMapping.</summary>
    public string Label { get { return Name; } }

    /// <summary>Takes a percentage off a price.</summary>
    [MapToExpression("DiscountExpression")]
    public static decimal Discount(decimal price, decimal percent)
    {
      return price - price * percent / 100;
    }

    /// <summary>Tells whether the price with tax is over a limit.</summary>
    [MapToExpression("CostsMoreThanExpression")]
    public bool CostsMoreThan(decimal limit)
    {
      return Gross > limit;
    }
  }

  static class Program
  {
    static void Main()
    {
      var products = new[]
      {
        new Product { Name = "pen", Net = 2m },
        new Product { Name = "lamp", Net = 25m },
        new Product { Name = "desk", Net = 150m },
      };
      var rounded = ExpressionMethod.Create((decimal price) => Math.Round(price, 0));

      var mapped = products.AsQueryable().AsMapped();
      mapped.SetMapping(typeof(Product).GetProperty("Label"), (Product p) => p.Name.ToUpper());

      var gross = mapped.Select(p => p.Name + " " + p.Gross);
      Console.WriteLine("property:         " + string.Join(", ", gross));
      Console.WriteLine("static method:    " + string.Join(", ", mapped.Select(p => Product.Discount(p.Net, 10m))));
      Console.WriteLine("instance method:  " + string.Join(", ", mapped.Where(p => p.CostsMoreThan(20m)).Select(p => p.Name)));
      Console.WriteLine("ExpressionMethod: " + string.Join(", ", mapped.Select(p => rounded.Invoke(p.Gross))));
      Console.WriteLine("SetMapping:       " + string.Join(", ", mapped.Select(p => p.Label)));
      Console.WriteLine("translated:       " + gross);
    }
  }
}
