using System;

namespace LannoTix.Models.Enums
{
    /// <summary>
    /// The label shown to the user for an enum value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadableEnumAttribute : Attribute
    {
        public ReadableEnumAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
