/*
 * Attaches an integer id to an enum field, which the constructor keeps in a read-only property.
 */
using System;

namespace Mobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumIdAttribute : Attribute
    {
        public EnumIdAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
