/*
 * A Xamarin.Forms page that lists sent SMS reminder logs on Android and shows only a not-available
 * panel on other platforms. On Android, the help panel replaces the list until the user confirms
 * it through OK. OK also saves that setting and adds the Clear and Info toolbar items. The view
 * model comes from the XAML BindingContext and is re-initialized on each appearance and on each
 * checkbox toggle. Selecting a log opens its details, and clearing the logs asks for confirmation
 * first.
 */
using System;
using System.Threading.Tasks;
using LannoTix.Models.Db;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Reminders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Reminders
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SmsLogsView : ContentPage
	{
		private readonly RemindersSummaryViewModel _remindersSummaryViewModel;
		/// <summary>
		/// Set once the Clear and Info items exist, so a later OK press after Info reopens the help
		/// panel doesn't add them a second time.
		/// </summary>
		private bool _hasAddedToolbarItem;
		private readonly bool _fromParameters;

		public SmsLogsView() : this(false)
		{
		}

		public SmsLogsView(bool forceShowInfo)
		{
			_fromParameters = forceShowInfo;
			var showInfo = UserSettings.Current.HasViewedSmsWarningView;

			InitializeComponent();
			// The cast throws if the XAML binding context isn't a RemindersSummaryViewModel.
			_remindersSummaryViewModel = (RemindersSummaryViewModel)BindingContext;
			if (Device.RuntimePlatform == Device.Android)
			{
				NotAvailablePanel.IsVisible = false;

				// Help shows when the saved flag is still false or the caller forces it. With the
				// flag true and force false, the list and toolbar items appear instead.
				var showHelpPanel = !showInfo || forceShowInfo;
				if (!showHelpPanel)
				{
					AddToolbarItems();
				}
				HelpPanel.IsVisible = showHelpPanel;
				RemindersSentList.IsVisible = !showHelpPanel;
			}
			else
			{
				NotAvailablePanel.IsVisible = true;
				HelpPanel.IsVisible = false;
				RemindersSentList.IsVisible = false;
			}
		}

		private void AddToolbarItems()
		{
			// Toolbar items are only ever added on Android.
			if (Device.RuntimePlatform != Device.Android)
			{
				return;
			}
			_hasAddedToolbarItem = true;
			ToolbarClearAction();
			ToolbarInfoAction();
		}

		private void ToolbarClearAction()
		{
			var toolbarItem = new ToolbarItem
			{
				Text = "Nettoyer",
				Order = ToolbarItemOrder.Primary
			};

			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					break;
				case Device.Android:
					toolbarItem.Icon = "ic_fa_trash_o.png";
					break;
				case Device.UWP:
					break;
			}

			toolbarItem.Clicked += async (s, e) =>
			{
				await ClearTraces();
			};

			ToolbarItems.Add(toolbarItem);
		}

		private void ToolbarInfoAction()
		{
			var toolbarItem = new ToolbarItem
			{
				Text = "Info",
				Order = ToolbarItemOrder.Primary
			};

			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					break;
				case Device.Android:
					toolbarItem.Icon = "ic_fa_info_circle.png";
					break;
				case Device.UWP:
					break;
			}

			toolbarItem.Clicked += (s, e) =>
			{
				// Info swaps back to the help panel with Cancel hidden, so OK is the way back to
				// the list.
				CancelButton.IsVisible = false;
				HelpPanel.IsVisible = true;
				RemindersSentList.IsVisible = false;
			};

			ToolbarItems.Add(toolbarItem);
		}

		/// <summary>
		/// Adds a toolbar item that opens the send-reminders page, like SendButton.
		/// </summary>
		private void ToolbarSendAction()
		{
			var toolbarItem = new ToolbarItem
			{
				Text = "Valider",
				Order = ToolbarItemOrder.Primary
			};

			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					break;
				case Device.Android:
					toolbarItem.Icon = "ic_action_alarms.png";
					break;
				case Device.UWP:
					break;
			}

			toolbarItem.Clicked += async (s, e) => { await Navigation.PushAsync(new SendRemindersView()); };
			ToolbarItems.Add(toolbarItem);
		}

		protected override async void OnAppearing()
		{
			// The view model is initialized before the base appearing logic runs.
			await _remindersSummaryViewModel.Initialize();
			base.OnAppearing();
		}

		private async void CancelButton_OnClicked(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}

		private void OkButton_OnClicked(object sender, EventArgs e)
		{
			// Saving the flag makes later visits open straight on the list.
			UserSettings.Current.HasViewedSmsWarningView = true;
			UserSettings.Current.Save();
			HelpPanel.IsVisible = false;
			RemindersSentList.IsVisible = true;
			// Only adds the toolbar items when the constructor didn't already add them.
			if (!_hasAddedToolbarItem)
			{
				AddToolbarItems();
			}
		}

		private async void DeleteTracesButton_OnClicked(object sender, EventArgs e)
		{
			await Mobile.Forms.Core.Views.Utils.AnimationHelper.TapButtonAnimation(sender);
			await ClearTraces();
		}

		private async Task ClearTraces()
		{
			var result = await DisplayAlert(null, "Vous allez vider la liste des rappels SMS envoyés. Êtes-vous sûr(e)?",
				"Supprimer", "retour");
			// The view model clears the traces only when the user picks the delete option.
			if (result)
			{
				await _remindersSummaryViewModel.CleanTraces();
			}
		}

		private async void RemindersSentList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Ignores null selections, such as the one caused by resetting SelectedItem below.
			if (!(e.SelectedItem is SmsBulkLog log))
			{
				return;
			}

			await Navigation.PushAsync(new SmsLogDetailsView(log.Id));
			// Clearing the selection lets the same log be tapped again, since ItemSelected only
			// fires on a change.
			RemindersSentList.SelectedItem = null;
		}

		private async void SendButton_OnClicked(object sender, EventArgs e)
		{
			await Navigation.PushAsync(new SendRemindersView());
		}

		private async void CheckBoxLabel_OnToggled(object sender, ToggledEventArgs e)
		{
			// Each toggle reloads the view model.
			await _remindersSummaryViewModel.Initialize();
		}
	}
}
