/*
 * Builds, in code, the cell that shows one list item: a thin separator above a two-row grid whose
 * controls bind to the item's Subject, Status, Description, StartDateTime and four flags. Colors
 * and converters are looked up by key in the application's resource dictionary, so those entries
 * must be registered before this method runs. Each call returns a new ViewCell, which suits use as
 * a DataTemplate factory. The list supplies the binding context later.
 */
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Xamarin.Forms;

namespace LannoTix {
	public partial class AppWpf : Application {
		sealed partial class n {
			internal object LoadDataTemplate () {
				// Each key read below must exist in this dictionary, and the casts assume the
				// stored values are Color or IValueConverter.
				var resources = Application.Current.Resources;

				var separator = new BoxView {
					BackgroundColor = (Color)resources ["LightGray"],
					HeightRequest = 1.0
				};

				// Column 0 is a fixed 14-unit strip for the status color, column 1 takes the
				// remaining width for the text, and column 2 sizes itself to the date and icons;
				// row 0 is a fixed 36-unit header row.
				var grid = new Grid ();
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (14) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (36) });
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

				var statusBar = new BoxView ();
				// The "." path passes the whole bound item to the converter, so the color can
				// depend on more than one property; with no column set, the bar stays in column 0.
				statusBar.SetBinding (VisualElement.BackgroundColorProperty, new Binding (".", converter: (IValueConverter)resources ["AppointmentStatusColorConverter"]));
				Grid.SetRowSpan (statusBar, 4);
				grid.Children.Add (statusBar);

				var subjectLabel = new Label {
					Margin = new Thickness (0, 10, 0, 0),
					LineBreakMode = LineBreakMode.TailTruncation,
					FontSize = 18,
					TextColor = (Color)resources ["CellNameColor"]
				};
				subjectLabel.SetBinding (Label.TextProperty, new Binding ("Subject"));
				Grid.SetColumn (subjectLabel, 1);
				Grid.SetRow (subjectLabel, 0);
				grid.Children.Add (subjectLabel);

				var detailsLayout = new StackLayout ();
				Grid.SetColumn (detailsLayout, 1);
				Grid.SetRow (detailsLayout, 1);

				var statusLabel = new Label {
					Margin = new Thickness (0),
					FontSize = 14,
					TextColor = (Color)resources ["CellSubTitleColor"]
				};
				statusLabel.SetBinding (Label.TextProperty, new Binding ("Status", converter: (IValueConverter)resources ["AppointmentStatusConverter"]));
				// The same Status value drives both the text and the visibility, through separate
				// converters.
				statusLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Status", converter: (IValueConverter)resources ["ConfirmedToCollapseConverter"]));
				detailsLayout.Children.Add (statusLabel);

				var descriptionLabel = new Label {
					Margin = new Thickness (0),
					LineBreakMode = LineBreakMode.TailTruncation,
					FontSize = 14,
					TextColor = (Color)resources ["CellSubTitleColor"]
				};
				descriptionLabel.SetBinding (Label.TextProperty, new Binding ("Description"));
				// Hides the description when the converter treats it as empty, so the details
				// stack shrinks.
				descriptionLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("Description", converter: (IValueConverter)resources ["EmptyStringToCollapseConverter"]));
				detailsLayout.Children.Add (descriptionLabel);

				grid.Children.Add (detailsLayout);

				var dateLabel = new Label {
					FontSize = 14,
					Margin = new Thickness (0, 12, 8, 0),
					HorizontalOptions = LayoutOptions.End,
					TextColor = (Color)resources ["CellTimeColor"]
				};
				dateLabel.SetBinding (Label.TextProperty, new Binding ("StartDateTime", converter: (IValueConverter)resources ["LongDateConverter"]));
				Grid.SetColumn (dateLabel, 2);
				Grid.SetRow (dateLabel, 0);
				grid.Children.Add (dateLabel);

				// Icons sit right-aligned under the date, and each one is shown according to its
				// bound flag.
				var iconsLayout = new StackLayout {
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Start,
					Margin = new Thickness (0, 0, 8, 0)
				};
				Grid.SetRow (iconsLayout, 1);
				Grid.SetColumn (iconsLayout, 2);

				var assetIcon = new AwesomeLabelV5 ();
				assetIcon.SetValue (AwesomeLabelV5.IconProperty, AwesomeCharV5.ConversationBubbleSolid);
				assetIcon.SetBinding (VisualElement.IsVisibleProperty, new Binding ("HasAsset"));
				iconsLayout.Children.Add (assetIcon);

				var homeIcon = new AwesomeLabelV5 ();
				homeIcon.SetValue (AwesomeLabelV5.IconProperty, AwesomeCharV5.HomeSolid);
				homeIcon.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsAtHome"));
				iconsLayout.Children.Add (homeIcon);

				// A plain text label with a fixed currency symbol rather than an icon glyph.
				var billLabel = new Label { Text = "€" };
				billLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BillReminder"));
				iconsLayout.Children.Add (billLabel);

				var blockedIcon = new AwesomeLabelV5 ();
				blockedIcon.SetValue (AwesomeLabelV5.IconProperty, AwesomeCharV5.BanSolid);
				blockedIcon.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsBlocked"));
				iconsLayout.Children.Add (blockedIcon);

				grid.Children.Add (iconsLayout);

				// Zero spacing keeps the separator directly on top of the grid.
				var rootLayout = new StackLayout { Spacing = 0.0 };
				rootLayout.Children.Add (separator);
				rootLayout.Children.Add (grid);

				return new ViewCell { View = rootLayout };
			}
		}
	}
}
