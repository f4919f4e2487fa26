/*
 * Sort orders for the document list, each with a French label and an arrow glyph. The labels
 * decide the wording, not the Desc suffix: Date reads newest first, DateDesc reads oldest first,
 * and Size reads largest to smallest. The arrow follows the label, so Size shows up and SizeDesc
 * shows down.
 */
using Mobile.Core.Attributes;
using Mobile.Core.Helpers;

namespace LannoTix.Models.Enums
{
    public enum FileSort
    {
        [EnumName("Les plus récents en premier")]
        [EnumImage(ConstantFontImages.ArrowDownChar)]
        Date,

        [EnumName("Les plus anciens en premier")]
        [EnumImage(ConstantFontImages.ArrowUpChar)]
        DateDesc,

        [EnumName("Titre A à Z")]
        [EnumImage(ConstantFontImages.ArrowDownChar)]
        Title,

        [EnumName("Titre Z à A")]
        [EnumImage(ConstantFontImages.ArrowUpChar)]
        TitleDesc,

        [EnumName("Taille du fichier + grand au + petit")]
        [EnumImage(ConstantFontImages.ArrowUpChar)]
        Size,

        [EnumName("Taille du fichier + petit au + grand")]
        [EnumImage(ConstantFontImages.ArrowDownChar)]
        SizeDesc,

        [EnumName("Nom du fichier A à Z")]
        [EnumImage(ConstantFontImages.ArrowDownChar)]
        FileName,

        [EnumName("Nom du fichier Z à A")]
        [EnumImage(ConstantFontImages.ArrowUpChar)]
        FileNameDesc,

        [EnumName("Par type de fichier")]
        [EnumImage(ConstantFontImages.ArrowDownChar)]
        Type
    }
}
