/*
 * Attaches an image name to an enum field, which the constructor keeps in a read-only property.
 */
using System;

namespace Mobile.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumImageAttribute : Attribute
    {
        public EnumImageAttribute(string image)
        {
            Image = image;
        }

        public string Image { get; }
    }
}
