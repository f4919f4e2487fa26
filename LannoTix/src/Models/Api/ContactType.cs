/*
 * Kinds of contact message. Each carries a font-icon glyph through EnumImage and a French label
 * through EnumName, and IContactPage.SetType takes one of them.
 */
using Mobile.Core.Attributes;
using Mobile.Core.Helpers;

namespace LannoTix.Models.Api
{
    public enum ContactType
    {
        [EnumImage(ConstantFontImages.LightbulbChar)]
        [EnumName("Mes idées")]
        Idea,

        [EnumImage(ConstantFontImages.BugChar)]
        [EnumName("Un bug à signaler ?")]
        Bug,

        [EnumImage(ConstantFontImages.CommentsChar)]
        [EnumName("Laissez votre")]
        Contact
    }
}
