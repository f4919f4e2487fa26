using System;
using System.Threading.Tasks;
using Mobile.Core.Views.AwesomeV5;

namespace LannoTix.Views.Xaml.UserControls
{
    /// <summary>
    /// An entry of the ExpandableMenu, placed at cell (Left, Top) of its panel.
    /// </summary>
    public class ExpandableMenuItem
    {
        public AwesomeCharV5 Icon { get; set; }

        public string Text { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public Func<Task> Action { get; set; }

        public Task ActionAsync() => Action?.Invoke() ?? Task.CompletedTask;
    }
}
