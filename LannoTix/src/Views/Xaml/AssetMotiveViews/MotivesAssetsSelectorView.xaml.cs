/*
 * Shows motives and assets as check-box labels in two grids that are handed to the base view by
 * SetPanels, with CreateItem building one label per item and CreateNoItem giving the empty-state
 * label. Each label's check state is bound to its view model's IsSelected. When a motive becomes
 * selected, MotiveSelected is raised and every asset linked to that motive is selected too.
 * Setting IsForm to true applies the form styles from the application resources.
 */
using System;
using System.Linq;
using Mobile.Forms.Core.Extensions;
using LannoTix.ViewModels;
using LannoTix.Views.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MColor = Mobile.Core.Views.Materials.MaterialColorEnum;
using ACV5 = Mobile.Core.Views.AwesomeV5.AwesomeCharV5;
using Grid = LannoTix.Views.Layout.GridCollection;
using Motive = LannoTix.Models.Db.Motive;

namespace LannoTix.Views.Xaml.AssetMotiveViews
{
	/// <summary>
	/// Sélecteur de motifs et des matériaux associés
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MotivesAssetsSelectorView : MotiveAssetBaseView
	{
		#region Properties
		private bool _isForm;
		public event EventHandler<Motive> MotiveSelected;

		/// <summary>
		/// Sets the grid width: item i goes to row floor(i / NbColumn) and column i % NbColumn.
		/// </summary>
		protected int NbColumn
		{
			get => _nbColumn;
			set
			{
				if (_nbColumn == value) return;
				_nbColumn = value;
				OnPropertyChanged();
			}
		}
		private int _nbColumn;

		/// <summary> Needed for XAML binding </summary>
		public bool IsForm
		{
			get => _isForm;
			set
			{
				if (_isForm == value) return;
				_isForm = value;
				OnPropertyChanged();

				// If form is activated, then add the class "FormSection" on containers
				if (value)
				{
					MotivesGrid.Margin = new Thickness(0, 0, 0, 10);

					// The Resources indexer throws if a style key is missing from the application
					// dictionary.
					MotivesGrid.Style = (Style)Xamarin.Forms.Application.Current.Resources["FormSection"];
					AssetsGrid.Style = (Style)Xamarin.Forms.Application.Current.Resources["FormSection"];

					MotiveLabel.Style = (Style) Xamarin.Forms.Application.Current.Resources["InfoSection"];
					MotiveIcon.Style = (Style) Xamarin.Forms.Application.Current.Resources["InfoSection"];
					AssetIcon.Style = (Style) Xamarin.Forms.Application.Current.Resources["InfoSection"];
					AssetLabel.Style = (Style) Xamarin.Forms.Application.Current.Resources["InfoSection"];

				}
			}
		}
		#endregion

		#region Constructors
		public MotivesAssetsSelectorView()
		{
			InitializeComponent();
			SetPanels(MotivesGrid, AssetsGrid);
			// This must stay non-zero before any item is built, because CreateItem divides by it.
			NbColumn = 1;
		}
		#endregion

		#region Methods
		protected override View CreateItem(Grid grid, ColorLabelViewModel item, int i)
		{
			// A new row is opened on each multiple of NbColumn; with 2 columns, items 0, 2 and 4
			// each add a row.
			if (i % NbColumn == 0)
				grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

			var checkBoxLabel = new CheckBoxLabel()
			{
				Color = item.Color,
				Text = item.Text,
				BindingContext = item,
				LineBreakMode = LineBreakMode.TailTruncation
			};

			// For each motive, check if BookingConflicts is set
			if (item.BookingConflicts)
			{
				// Conflict confirmed, bold & blue
				if (item.IsConflictedConfirmed)
				{
					checkBoxLabel.TextColor = MaterialHelper.EnumToColor(MColor.Blue);
					checkBoxLabel.FontAttributes = FontAttributes.Bold;
				}
				// Conflict unconfirmed
				else checkBoxLabel.TextColor = MaterialHelper.EnumToColor(MColor.Amber);

				// The count is added only for repeated conflicts; three conflicts turn "Name" into
				// "Name (x3)".
				if (item.ConflictsCount > 1)
					checkBoxLabel.Text += $" (x{item.ConflictsCount})";
			}

			checkBoxLabel.Toggled += CheckBoxLabelOnToggled;

			// The toggled handler reads IsSelected from the view model, so this binding ties the
			// check state to it.
			checkBoxLabel.SetBinding(CheckBoxLabel.IsToggledProperty, "IsSelected");

			// For example, i = 5 with NbColumn = 2 places the label in row 2, column 1.
			Grid.SetRow(checkBoxLabel, (int)Math.Floor((double)i / NbColumn));
			Grid.SetColumn(checkBoxLabel, i % NbColumn);

			return checkBoxLabel;
		} 


		protected override View CreateNoItem() => new Label { Text = "Aucun élément. Connectez vous sur portail-agenda.example pour en créer." };

		private void CheckBoxLabelOnToggled(object sender, ToggledEventArgs e)
		{
			var colorLabelVm = (ColorLabelViewModel)((CheckBoxLabel)sender).BindingContext;

			// Ne doit se jouer que si l'état passe à true
			if (!colorLabelVm.IsSelected) return;
			var motive = colorLabelVm.Motive;

			if (motive != null)
				MotiveSelected?.Invoke(sender, motive);

			// Check assets based on motive's assets
			if (motive == null || motive.AssetsInRelation?.Any() != true || Assets == null)
				return;

			// Each related AssetId selects the first matching asset view model, and ids with no
			// match are skipped. Assets are only selected here, never cleared.
			foreach (var assetRelation in motive.AssetsInRelation)
			{
				var assetVm = Assets.FirstOrDefault(x => x.Asset.Id == assetRelation.AssetId);
				if (assetVm != null) assetVm.IsSelected = true;
			}
		}
		#endregion
	}
}
