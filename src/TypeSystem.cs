/*
 * Maps a method, property or event to the definition it overrides at the root of its hierarchy, so
 * MappedQueryProvider stores and looks up mappings under one key whichever override a query names.
 * Methods use reflection's own GetBaseDefinition; properties and events go through one accessor's
 * base definition and are then found again by name on that accessor's declaring type. Other member
 * kinds, such as fields, pass through unchanged.
 */
using System.Linq;
using System.Reflection;

namespace Overboard.Linq
{
  internal static class TypeSystem
  {
    const BindingFlags BindingFlagsAll = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static MemberInfo GetBaseDefinition(MemberInfo member)
    {
      switch (member.MemberType)
      {
        case MemberTypes.Method:
          member = ((MethodInfo)member).GetBaseDefinition();
          break;

        case MemberTypes.Property:
          member = GetBaseDefinition((PropertyInfo)member);
          break;

        case MemberTypes.Event:
          member = GetBaseDefinition((EventInfo)member);
          break;
      }
      return member;
    }

    public static PropertyInfo GetBaseDefinition(this PropertyInfo propertyInfo)
    {
      // The first accessor, public or not, decides the base; when it is its own base definition
      // the property is already the root.
      var accessor = propertyInfo.GetAccessors(true)[0];
      if (accessor == null)
      {
        return null;
      }

      var baseAccessor = accessor.GetBaseDefinition();
      if (baseAccessor == accessor)
      {
        return propertyInfo;
      }

      // Property type and index parameter types narrow the by-name lookup on the base type, so an
      // overloaded indexer resolves to the matching one.
      var indexerParameters = propertyInfo.GetIndexParameters().Select(p => p.ParameterType).ToArray();
      return baseAccessor.DeclaringType.GetProperty(propertyInfo.Name,
          BindingFlagsAll, null, propertyInfo.PropertyType, indexerParameters, null);
    }

    public static EventInfo GetBaseDefinition(this EventInfo eventInfo)
    {
      // Any one accessor is enough to find the base, tried in this order: add, remove, raise, then
      // other methods.
      var method = eventInfo.GetAddMethod(true)
        ?? eventInfo.GetRemoveMethod(true)
        ?? eventInfo.GetRaiseMethod(true)
        ?? eventInfo.GetOtherMethods(true).FirstOrDefault();
      if (method == null)
      {
        return null;
      }

      var baseMethod = method.GetBaseDefinition();
      if (baseMethod == method)
      {
        return eventInfo;
      }

      return baseMethod.DeclaringType.GetEvent(eventInfo.Name, BindingFlagsAll);
    }
  }
}
