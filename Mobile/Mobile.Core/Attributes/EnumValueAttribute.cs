/*
 * Attaches a double value to an enum field, which the constructor keeps in a read-only property.
 */
using System;

namespace Mobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueAttribute : Attribute
    {
        public EnumValueAttribute(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }
}
