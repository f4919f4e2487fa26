namespace LannoTix.Models.Api
{
    /// <summary>
    /// Classic is a standalone agenda, not shared.
    /// </summary>
    public enum OfficeType
    {
        Classic,
        /// <summary>
        /// Shared planning
        /// </summary>
        Primary,
        /// <summary>
        /// Sub agenda
        /// </summary>
        Secondary
    }
}
