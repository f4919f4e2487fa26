/*
 * Attaches a display name to an enum field, which the constructor keeps in a read-only property.
 */
using System;

namespace Mobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumNameAttribute : Attribute
    {
        public EnumNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
