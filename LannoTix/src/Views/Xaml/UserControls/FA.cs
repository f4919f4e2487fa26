using Mobile.Core.Views.AwesomeV5;

namespace LannoTix.Views.Xaml.UserControls
{
    /// <summary>
    /// Icons of the document actions, named as the document details view uses them.
    /// </summary>
    public static class FA
    {
        public static readonly AwesomeCharV5 Edit = AwesomeCharV5.SquarePen;
        public static readonly AwesomeCharV5 Cloud_Download__Alt = AwesomeCharV5.Download;
        public static readonly AwesomeCharV5 External_Link__Square__Alt = AwesomeCharV5.SquareArrowUpRight;
        public static readonly AwesomeCharV5 Trash = AwesomeCharV5.Trash;
    }
}
