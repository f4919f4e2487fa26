/*
 * Builds, in code, a list cell that shows one bound item: a separator line above a four-column,
 * four-row grid holding a colour strip, subject, status, description, start time and a row of
 * status icons. LoadDataTemplate creates a fresh ViewCell on each call. Every binding path is
 * relative to the cell's BindingContext. Colours and converters come from application-level
 * resources through GetResource.
 */
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;

namespace LannoTix
{
  // ========================================================================================================================
  public partial class AppWpf : Application
  {
    // ----------------------------------------------------------------------------------------------------------
    private sealed partial class l
    {
      /// <summary>
      /// Glyph codes passed to AwesomeLabelV5.IconProperty below; each icon is paired with a
      /// boolean binding that decides whether it shows.
      /// </summary>
      const AwesomeCharV5 AssetIcon = (AwesomeCharV5)1549;
      const AwesomeCharV5 AtHomeIcon = (AwesomeCharV5)892;
      const AwesomeCharV5 BlockedIcon = (AwesomeCharV5)135;

      // ----------------------------------------------------------------------------------------------------------
      private static object GetResource(string key)
      {
        // Reads Application.Current on every call, so the app's resource dictionary must already
        // hold each key used below; callers cast the result, so an entry of another type throws
        // InvalidCastException.
        return Application.Current.Resources[key];
      }

      // ----------------------------------------------------------------------------------------------------------
      internal object LoadDataTemplate()
      {
        // Returned as object; the bound item needs Subject, Status, Description, StartDateTime,
        // HasAsset, IsAtHome, BillReminder and IsBlocked for every binding to resolve.
        var cell = new ViewCell();
        var rootLayout = new StackLayout { Spacing = 0 };

        // With the root's Spacing at 0, this 1-unit box sits directly above the grid, so stacked
        // cells are divided by a single line.
        var separator = new BoxView
        {
          BackgroundColor = (Color)GetResource("LightGray"),
          HeightRequest = 1
        };
        rootLayout.Children.Add(separator);

        var grid = new Grid();
        // Columns are a 14-unit colour strip, a star text column, an auto column sized by the
        // icons and a 50-unit time column; in a 400-wide cell with 60-wide icons, column 1 gets
        // 400-14-60-50 = 276.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
        // A fixed 36-unit subject row, two auto rows for status and description, and a 10-unit
        // bottom pad.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36) });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

        var statusBar = new BoxView();
        // Path "." hands the whole item to the converter, so the strip colour can depend on any of
        // its fields.
        statusBar.SetBinding(VisualElement.BackgroundColorProperty,
          new Binding(".", converter: (IValueConverter)GetResource("AppointmentStatusColorConverter")));
        // Spanning all four rows makes the strip run the full height of the grid.
        Grid.SetRowSpan(statusBar, 4);
        grid.Children.Add(statusBar);

        var subjectLabel = new Label
        {
          Margin = new Thickness(0, 10, 0, 0),
          LineBreakMode = LineBreakMode.TailTruncation,
          FontSize = 18,
          TextColor = (Color)GetResource("CellNameColor")
        };
        Grid.SetColumn(subjectLabel, 1);
        Grid.SetRow(subjectLabel, 0);
        // Spanning columns 1 and 2 lets a long subject use the icon column's width, since row 0
        // holds no icons; overflow is cut with a trailing ellipsis.
        Grid.SetColumnSpan(subjectLabel, 2);
        subjectLabel.SetBinding(Label.TextProperty, new Binding("Subject"));
        grid.Children.Add(subjectLabel);

        var statusLabel = new Label
        {
          Margin = new Thickness(0, 0, 0, 0),
          FontSize = 14,
          TextColor = (Color)GetResource("CellSubTitleColor")
        };
        Grid.SetColumn(statusLabel, 1);
        Grid.SetRow(statusLabel, 1);
        Grid.SetColumnSpan(statusLabel, 2);
        statusLabel.SetBinding(Label.TextProperty,
          new Binding("Status", converter: (IValueConverter)GetResource("AppointmentStatusConverter")));
        // The same Status value drives both the text and, through a second converter, whether the
        // label is shown.
        statusLabel.SetBinding(VisualElement.IsVisibleProperty,
          new Binding("Status", converter: (IValueConverter)GetResource("ConfirmedToCollapseConverter")));
        grid.Children.Add(statusLabel);

        var descriptionLabel = new Label
        {
          Margin = new Thickness(0, 0, 0, 0),
          LineBreakMode = LineBreakMode.TailTruncation,
          FontSize = 14,
          TextColor = (Color)GetResource("CellSubTitleColor")
        };
        Grid.SetColumn(descriptionLabel, 1);
        // Kept to column 1 only, leaving column 2 of row 2 to the icon strip.
        Grid.SetRow(descriptionLabel, 2);
        descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
        descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
          new Binding("Description", converter: (IValueConverter)GetResource("EmptyStringToCollapseConverter")));
        grid.Children.Add(descriptionLabel);

        var timeLabel = new Label
        {
          FontSize = 14,
          Margin = new Thickness(0, 12, 8, 0),
          HorizontalOptions = LayoutOptions.End,
          TextColor = (Color)GetResource("CellTimeColor")
        };
        Grid.SetColumn(timeLabel, 3);
        Grid.SetRow(timeLabel, 0);
        // HH is 24-hour, so a start at 5:05 pm shows as 17:05.
        timeLabel.SetBinding(Label.TextProperty, new Binding("StartDateTime", stringFormat: "{0:HH:mm}"));
        grid.Children.Add(timeLabel);

        var iconsLayout = new StackLayout
        {
          HeightRequest = 24,
          Orientation = StackOrientation.Horizontal,
          HorizontalOptions = LayoutOptions.End,
          VerticalOptions = LayoutOptions.Start,
          Margin = new Thickness(0, 0, 8, 0)
        };
        Grid.SetRow(iconsLayout, 1);
        Grid.SetColumn(iconsLayout, 2);
        Grid.SetColumnSpan(iconsLayout, 2);
        // Spans rows 1–2 and columns 2–3, sharing column 2 of row 1 with the status label; End
        // alignment keeps the icons against the right edge.
        Grid.SetRowSpan(iconsLayout, 2);

        var assetIcon = new AwesomeLabelV5();
        assetIcon.SetValue(AwesomeLabelV5.IconProperty, AssetIcon);
        assetIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAsset"));
        iconsLayout.Children.Add(assetIcon);

        var atHomeIcon = new AwesomeLabelV5();
        atHomeIcon.SetValue(AwesomeLabelV5.IconProperty, AtHomeIcon);
        atHomeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAtHome"));
        iconsLayout.Children.Add(atHomeIcon);

        // The text is fixed; only BillReminder decides whether it shows.
        var billLabel = new Label { Text = "€" };
        billLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BillReminder"));
        iconsLayout.Children.Add(billLabel);

        var blockedIcon = new AwesomeLabelV5();
        blockedIcon.SetValue(AwesomeLabelV5.IconProperty, BlockedIcon);
        blockedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBlocked"));
        iconsLayout.Children.Add(blockedIcon);

        grid.Children.Add(iconsLayout);
        rootLayout.Children.Add(grid);

        // The root stack, separator first and grid second, becomes the cell's whole view.
        cell.View = rootLayout;
        return cell;
      }
    }
  }
}
