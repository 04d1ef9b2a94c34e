/*
 * Returns the string given by the EnumMemberAttribute on an enum member, so a member can carry a
 * separate text name, or null when no such name exists.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Awesome.Iiko.SailPlayClients.Extensions
{
    public static class ParamEnumExtensions
    {
        public static string GetParamName(this Enum value)
        {
            Type type = value.GetType();
            // Enum.GetName returns null for a value with no named member, such as a cast integer
            // or an undefined flag combination, and the method then falls through to null.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    EnumMemberAttribute attr =
                           Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute)) as EnumMemberAttribute;
                    if (attr != null)
                    {
                        return attr.Value;
                    }
                }
            }
            // Null is returned both for unnamed values and for members without the attribute, so
            // callers must handle it.
            return null;
        }
    }
}
