/*
 * Builds, in code, the list cell used to show one notification. A one-unit separator line sits
 * above a grid that has a colored author strip with an icon on the left, the title and date on the
 * top row, and physician and description text below them. Every shown value comes from a binding
 * on the cell's item, most of them through converters taken from the application's resources.
 */
using Mobile.Forms.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppWpf : Application
	{
		public AppWpf ()
		{
			// Loads the XAML half of this partial application class.
			InitializeComponent ();
		}

		private sealed class NotificationCellTemplate
		{
			/// <summary>
			/// Builds a new cell tree on each call and returns it as an object.
			/// </summary>
			internal object LoadDataTemplate ()
			{
				// Each key read below must exist here with the expected type, or the indexer or
				// the cast throws while the cell is being built.
				ResourceDictionary resources = Application.Current.Resources;

				var cell = new ViewCell ();
				var root = new StackLayout { Spacing = 0 };

				var separator = new BoxView
				{
					BackgroundColor = (Color)resources["LightGray"],
					HeightRequest = 1
				};
				root.Children.Add (separator);

				var grid = new Grid ();
				// The columns are a fixed 40 units for the author strip and icon, a star column
				// that takes the remaining width for text, and an auto column sized to the date.
				// Row 0 is fixed at 30 units and row 1 grows with the details.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (30) });
				grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

				var authorBox = new BoxView ();
				Grid.SetRow (authorBox, 0);
				Grid.SetRowSpan (authorBox, 2);
				Grid.SetColumn (authorBox, 0);
				authorBox.SetBinding (VisualElement.BackgroundColorProperty,
					new Binding ("NotificationAuthor", converter: (IValueConverter)resources["NotificationAuthorColorConverter"]));
				grid.Children.Add (authorBox);

				var icon = new AwesomeLabelV5
				{
					FontSize = 30,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					TextColor = Color.White
				};
				icon.SetBinding (AwesomeLabelV5.IconProperty,
					new Binding ("NotificationType", converter: (IValueConverter)resources["NotificationIconConverter"]));
				Grid.SetRow (icon, 0);
				// The icon shares both rows of column 0 with the author box and is added after it,
				// so it draws on top of the colored box.
				Grid.SetRowSpan (icon, 2);
				Grid.SetColumn (icon, 0);
				grid.Children.Add (icon);

				var title = new Label
				{
					Margin = new Thickness (0, 5, 0, 0),
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
					LineBreakMode = LineBreakMode.TailTruncation,
					TextColor = (Color)resources["CellNameColor"]
				};
				Grid.SetColumn (title, 1);
				Grid.SetRow (title, 0);
				title.SetBinding (Label.TextProperty,
					new Binding ("NotificationType", converter: (IValueConverter)resources["NotificationTitleConverter"]));
				grid.Children.Add (title);

				var details = new StackLayout ();
				Grid.SetColumn (details, 1);
				Grid.SetRow (details, 1);
				// Spanning columns 1 and 2 lets the details text run under the date column.
				Grid.SetColumnSpan (details, 2);

				var physician = new Label
				{
					Margin = new Thickness (0, 0, 0, 0),
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap,
					FontSize = 14,
					TextColor = (Color)resources["CellSubTitleColor"]
				};
				// A PhysicianName of "X" is shown as "Pour X", while the next binding sets
				// visibility separately.
				physician.SetBinding (Label.TextProperty, new Binding ("PhysicianName", stringFormat: "Pour {0}"));
				physician.SetBinding (VisualElement.IsVisibleProperty,
					new Binding ("PhysicianName", converter: (IValueConverter)resources["EmptyStringToCollapseConverter"]));
				details.Children.Add (physician);

				var description = new Label
				{
					Margin = new Thickness (0, 0, 0, 0),
					LineBreakMode = LineBreakMode.WordWrap,
					FontSize = 14,
					TextColor = (Color)resources["CellSubTitleColor"]
				};
				// The "." path passes the whole bound item, not a single property, to the
				// converter.
				description.SetBinding (Label.TextProperty,
					new Binding (".", converter: (IValueConverter)resources["NotificationDescriptionAuthorConverter"]));
				details.Children.Add (description);

				grid.Children.Add (details);

				var date = new Label
				{
					FontSize = 14,
					Margin = new Thickness (0, 5, 8, 0),
					HorizontalOptions = LayoutOptions.End,
					TextColor = (Color)resources["CellTimeColor"]
				};
				Grid.SetColumn (date, 2);
				Grid.SetRow (date, 0);
				date.SetBinding (Label.TextProperty,
					new Binding ("CreationDate", converter: (IValueConverter)resources["DateConverter"]));
				grid.Children.Add (date);

				root.Children.Add (grid);
				// The StackLayout has a spacing of 0, so the separator touches the grid with no
				// gap.
				cell.View = root;
				return cell;
			}
		}
	}
}
