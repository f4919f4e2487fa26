/*
 * What drives agenda colours: status, availability, the availability label or the consultation
 * motive, each labelled through ReadableEnum.
 */
namespace LannoTix.Models.Enums
{
    public enum AgendaColor
    {
        [ReadableEnum("Statut des rendez-vous")]
        Status,

        [ReadableEnum("Disponibilité")]
        Asset,

        [ReadableEnum("Disponibilité - Libellé")]
        AssetDesc,

        [ReadableEnum("Motif de consultation")]
        Motive,
    }

}
