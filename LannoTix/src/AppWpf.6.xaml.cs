/*
 * Builds the application's shared resources in code when the app object is constructed: an unkeyed
 * button style, a logo label keyed "AppLogoLabelStyle", and a list-cell template keyed
 * "AppointmentTemplate". These are grouped with a converter dictionary and assigned as Resources
 * in one step. The cell template looks up "DateConverter" through this.Resources each time a cell
 * is created, so it depends on that final assignment having run.
 */
using System.Diagnostics.CodeAnalysis;
using Mobile.Forms.Core.Converters;
using Mobile.Forms.Core.Views.MarkupExtensions;
using LannoTix.Converters;
using Xamarin.Forms;
using SC = System.ComponentModel;
using Xamarin.Forms.Xaml;
namespace LannoTix{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("AppWpf.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class AppWpf: global::Xamarin.Forms.Application {
		/// <summary>
		/// Runs InitializeComponent first, then assigns a newly built dictionary to Resources,
		/// replacing whatever dictionary object Resources held before.
		/// </summary>
		public AppWpf() {
			InitializeComponent();
			var __d = new global::Xamarin.Forms.ResourceDictionary();
			global::Xamarin.Forms.ResourceDictionary __v;
			{
				var __d5 = new global::Xamarin.Forms.ResourceDictionary();
				global::Xamarin.Forms.Style __v1;
				{
					// Added without a key, so it is an implicit style that Xamarin.Forms applies
					// to every Button that sets no explicit Style.
					var __d5_0 = new global::Xamarin.Forms.Style(typeof(global::Xamarin.Forms.Button));
					var __v1_0 = new global::Xamarin.Forms.Setter() {Property = global::Xamarin.Forms.Button.FontFamilyProperty, Value = global::LannoTix.Views.UserControls.Theme.FontFamily};
					__d5_0.Setters.Add(__v1_0);
					// Uniform padding of 30 on every side; the margin below is 17 left and right
					// and 8 top and bottom.
					var __v1_1 = new global::Xamarin.Forms.Setter() {Property = global::Xamarin.Forms.Button.PaddingProperty, Value = new global::Xamarin.Forms.Thickness(30d)};
					__d5_0.Setters.Add(__v1_1);
					var __v1_2 = new global::Xamarin.Forms.Setter() {Property = global::Xamarin.Forms.Button.MarginProperty, Value = new global::Xamarin.Forms.Thickness(17, 8, 17, 8)};
					__d5_0.Setters.Add(__v1_2);
					__v1 = __d5_0;
				}
				__d5.Add(__v1);
				// Stores a configured AppLabel instance under the key, not a Style, so consumers
				// receive this object itself.
				var __v2 = new global::LannoTix.Views.Xaml.AppLabel();
				__v2.SetValue(global::LannoTix.Views.Xaml.AppLabel.AppTextStyleProperty, global::LannoTix.Views.UserControls.TextStyle.Logo);
				__v2.SetValue(global::Xamarin.Forms.Entry.TextProperty, "wpf");
				__d5.Add("AppLogoLabelStyle", __v2);
				// The factory runs once per created cell, so each list row gets its own Grid and
				// labels.
				var __v3 = new global::Xamarin.Forms.DataTemplate(() => {
					var __d11 = new global::Xamarin.Forms.Grid() {Padding = new global::Xamarin.Forms.Thickness(8, 12, 8, 12), Margin = new global::Xamarin.Forms.Thickness(5, 2, 5, 2), BackgroundColor = global::LannoTix.Views.UserControls.Theme.CellBackgroundColor};
					var __d12 = new global::Xamarin.Forms.ViewCell();
					// Two auto-height rows: name and date share the top row, and the motive sits
					// below.
					__d11.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition {Height = global::Xamarin.Forms.GridLength.Auto});
					__d11.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition {Height = global::Xamarin.Forms.GridLength.Auto});
					// The star column lets the name take the leftover width, while the auto column
					// sizes to the date.
					__d11.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {Width = global::Xamarin.Forms.GridLength.Star});
					__d11.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition {Width = global::Xamarin.Forms.GridLength.Auto});
					// Sets no Grid.Row or Grid.Column, so the name falls into the defaults, row 0
					// and column 0.
					var __d13 = new global::Xamarin.Forms.Label() {TextColor = global::LannoTix.Views.UserControls.Theme.CellForegroundColor, FontSize = 18, LineBreakMode = global::Xamarin.Forms.LineBreakMode.TailTruncation};
					__d13.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Patient.FullName"));
					__d11.Children.Add(__d13);
					var __d14 = new global::Xamarin.Forms.Label() {Margin = new global::Xamarin.Forms.Thickness(0, 0, 10, 0), FontAttributes = global::Xamarin.Forms.FontAttributes.Bold, TextColor = global::LannoTix.Views.UserControls.Theme.CellForegroundColor};
					// Resolved when a cell is built, after Resources has been assigned;
					// "DateConverter" is found through the dictionary added to the root at the end
					// of the constructor.
					__d14.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("QueueDate", converter: (global::Xamarin.Forms.IValueConverter)this.Resources["DateConverter"]));
					__d11.Children.Add(__d14);
					__d14.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
					__d14.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
					var __d15 = new global::Xamarin.Forms.Label() {FontSize = 14, TextColor = global::LannoTix.Views.UserControls.Theme.CellSubTitleColor, LineBreakMode = global::Xamarin.Forms.LineBreakMode.TailTruncation};
					__d15.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("Motive"));
					__d11.Children.Add(__d15);
					__d15.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
					__d15.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
					// Spanning both columns lets the motive use the full cell width under the name
					// and date.
					__d15.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
					__d12.View = __d11;
					return __d12;
				});
				__d5.Add("AppointmentTemplate", __v3);
				__v = __d5;
			}
			// Adding a ResourceDictionary to another one merges it, so keyed lookups on the root
			// also search this nested dictionary.
			__d.Add(__v);
			global::Xamarin.Forms.ResourceDictionary __v4;
			{
				var __d6 = new global::Xamarin.Forms.ResourceDictionary();
				var __v5 = new global::Mobile.Forms.Core.Views.MarkupExtensions.StringToImageSourceExtension();
				__d6.Add("StringToImageSourceConverter", __v5);
				var __v6 = new global::LannoTix.Converters.DateConverter();
				__d6.Add("DateConverter", __v6);
				__v4 = __d6;
			}
			__d.Add(__v4);
			this.Resources = __d;
		}
	}
}
