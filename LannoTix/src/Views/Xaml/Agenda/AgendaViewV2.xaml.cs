/*
 * Hosts the agenda day page around the view model that XAML supplies as BindingContext. View model
 * property changes refresh date stats, redraw the day, or flip the stats panel and the toggle
 * icon. The first appearance initializes the model; later appearances refresh it, except right
 * after the config page was opened. Two toolbar buttons push modal pages for physician selection
 * and configuration, guarded by one shared lock flag.
 */
using System;
using System.ComponentModel;
using LannoTix.Models.Local;
using LannoTix.ViewModels.Agenda;
using LannoTix.Views.PagesBase;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Forms.Core.Views;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;

namespace LannoTix.Views.Xaml.Agenda;

public partial class AgendaViewV2
{
    private readonly AgendaViewModel _agendaViewModel;
    private bool _isFirstAppearing = true;
    /// <summary>
    /// Shared by both toolbar buttons; it blocks further taps on either while a modal push is still
    /// being awaited.
    /// </summary>
    private bool _lockButton;
    private bool _lockStatsButton;
    /// <summary>
    /// Starts true so the first appearance relies on Initialize and skips Refresh.
    /// </summary>
    private bool _skipRefresh = true;

    public AgendaViewV2()
    {
        InitializeComponent();

        NavigationPage.SetBackButtonTitle(this, "Agenda");

        _agendaViewModel = (AgendaViewModel)BindingContext;

        // No animation at startup; the panel simply matches the view model's initial flag.
        SetToggleButton(false);

        _agendaViewModel.PropertyChanged += AgendaViewModelOnPropertyChanged;
        AddCalendarToolbarItem();

        AgendaDay.ParentPage = this;
    }

    private void AddCalendarToolbarItem()
    {
        AwesomeToolbarItem tbItem = new(AwesomeCharV5.UserMd);
        tbItem.Clicked += SelectPhysician_ToolbarOnClicked;
        ToolbarItems.Add(tbItem);

        tbItem = new(AwesomeCharV5.CalendarAlt);
        tbItem.Clicked += CalendarButton_OnClicked;
        ToolbarItems.Add(tbItem);
    }

    private async void AgendaViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(AgendaViewModel.AgendaNavigationBarStats):
                await _agendaViewModel.RefreshDatesStats();
                break;
            case nameof(AgendaViewModel.AgendaColor):
                AgendaDay.Refresh();
                break;
            case nameof(AgendaViewModel.IsStatsPanelHidden):
                SetToggleButton(true);
                break;
        }
    }

    private void SetToggleButton(bool animate)
    {
        // ChartArea is shown while the panel is hidden, and Calendar while it is visible.
        ToggleButton.Icon = _agendaViewModel.IsStatsPanelHidden
            ? AwesomeCharV5.ChartArea
            : AwesomeCharV5.Calendar;

        AgendaDay.ShowStatsPanel(!_agendaViewModel.IsStatsPanelHidden, animate);
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (_isFirstAppearing)
        {
            await _agendaViewModel.Initialize();
        }

        if (_skipRefresh)
        {
            _skipRefresh = false;
        }
        else
        {
            await _agendaViewModel.Refresh();
        }

        // The hint scroll runs once, on the first appearance, until the persisted setting records
        // that it has been shown.
        if (!UserSettings.Current.AgendaNavigationBarHasScroll && _isFirstAppearing)
        {
            SwipeDateLayout.AnimateScroll();
            UserSettings.Current.AgendaNavigationBarHasScroll = true;
            UserSettings.Current.Save();
        }

        _isFirstAppearing = false;
    }

    protected override async void OnPropertyChanged(string propertyName = null)
    {
        // The field is assigned only after InitializeComponent, so width changes raised before
        // then are skipped. The width is truncated to an int before it is compared with
        // App.MaxWidth.
        if (propertyName == "Width" && (_agendaViewModel is not null))
        {
            var isLargeScreen = (int)Width == App.MaxWidth;
            await _agendaViewModel.SetOrientation(isLargeScreen);
        }

        base.OnPropertyChanged(propertyName);
    }

    private async void CalendarButton_OnClicked(object sender, EventArgs e)
    {
        if (_lockButton)
        {
            return;
        }

        _lockButton = true;

        // Stops the next OnAppearing, when the config page is closed, from refreshing the view
        // model.
        _skipRefresh = true;

        await Navigation.PushModalAsync(new AgendaConfigView(_agendaViewModel));

        _lockButton = false;
    }

    private async void SelectPhysician_ToolbarOnClicked(object sender, EventArgs e)
    {
        if (_lockButton)
        {
            return;
        }

        _lockButton = true;

        await Navigation.PushModalAsync(new AgendaSelectPhysician(_agendaViewModel));

        _lockButton = false;
    }

    private async void SwipeLayout_OnDateSelected(DateTime date)
    {
        await _agendaViewModel.DateTapped(date);
    }

    private async void ToggleButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // The view model's change notification reaches AgendaViewModelOnPropertyChanged, which
        // updates the icon and animates the panel.
        _agendaViewModel.IsStatsPanelHidden = !_agendaViewModel.IsStatsPanelHidden;
    }
}
