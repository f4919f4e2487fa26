/*
 * Draws one appointment as a box inside an agenda day grid. Position stores the slot, the agenda
 * settings and the column, then places the box vertically from the appointment's start and
 * duration, and horizontally from how many appointments run in parallel. Border, subject styling,
 * background and text colour follow the appointment status and the chosen colouring mode.
 * SetColors can be called again to recolour without redoing the layout. The icon and marker labels
 * are created the first time they are needed, then reused or hidden, so repeated calls add no
 * duplicate children to ContentGrid.
 */
using System;
using System.Linq;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Agenda;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.Agenda;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AgendaSlot
{
    /// <summary>
    /// Raised after the tap animation finishes; it passes on the tap handler's sender together with
    /// this slot's appointment.
    /// </summary>
    public event EventHandler<TimeAppointment> Clicked;
    private TimeSlotModel _slotModel;
    private AgendaInfoModel _agendaInfo;
    private int _columnPosition;
    private Mobile.Forms.Core.Views.AwesomeLabelV5 _icons;
    private Label _label;

    public AgendaSlot()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must run before SetColors or UpdateWidth, because both read _slotModel and _agendaInfo,
    /// which stay null until this is called.
    /// </summary>
    public void Position(TimeSlotModel slotModel, AgendaInfoModel agendaInfo, int columnPosition)
    {
        _agendaInfo = agendaInfo;
        _columnPosition = columnPosition;
        _slotModel = slotModel;
        SetSlotModel();
    }

    private void SetSlotModel()
    {
        PositionBox();

        var appointment = _slotModel.Appointment;

        // A default status gets a light grey border; every other status gets a dark brown one.
        BorderColor = MaterialHelper.EnumToColor(appointment.Status == default
            ? MaterialColorEnum.Grey300
            : MaterialColorEnum.Brown900);

        SubjectLabel.Text = appointment.Subject;
        // The else branch resets the styling because Position can be called again on the same slot
        // after the appointment was cancelled.
        if (appointment.Status == AppointmentStatus.Cancelled)
        {
            SubjectLabel.TextDecorations = TextDecorations.Strikethrough;
            SubjectLabel.FontAttributes = FontAttributes.Italic;
        }
        else
        {
            SubjectLabel.TextDecorations = TextDecorations.None;
            SubjectLabel.FontAttributes = FontAttributes.None;
        }

        SetColors(_agendaInfo.AgendaColor);
    }

    /// <summary>
    /// Writes the mode back into the agenda info and picks a base colour for the mode. Blue is kept
    /// when the appointment has no asset or motive, and an unknown mode throws. Status and privacy
    /// then turn the base colour into the background and text colours.
    /// </summary>
    public void SetColors(AgendaColor agendaColor)
    {
        _agendaInfo.AgendaColor = agendaColor;
        var appointment = _slotModel.Appointment;

        var slotColor = SlotColor.Blue;
        switch (agendaColor)
        {
            case AgendaColor.Status:
                slotColor = SlotColor.Blue;
                break;
            case AgendaColor.Asset:
                // Asset takes the lowest DisplayPriority and AssetDesc the highest: with
                // priorities 1 and 3, Asset uses the priority-1 colour and AssetDesc the
                // priority-3 colour.
                var assets = appointment.Assets?.OrderBy(x => x.DisplayPriority).FirstOrDefault();
                if (assets != null)
                {
                    slotColor = assets.Color;
                }
                break;
            case AgendaColor.AssetDesc:
                var assetsDesc = appointment.Assets?.OrderByDescending(x => x.DisplayPriority).FirstOrDefault();
                if (assetsDesc != null)
                {
                    slotColor = assetsDesc.Color;
                }
                break;
            case AgendaColor.Motive:
                // Takes the first motive in list order, with no sorting.
                var motive = appointment.Motives?.FirstOrDefault();
                if (motive != null)
                {
                    slotColor = motive.Color;
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        BackgroundColor = Dictionaries.AppointmentStatusBackgroundColor(appointment.Status, slotColor, appointment.IsPrivate);
        var textColor = Dictionaries.AppointmentStatusTextColor(appointment.Status, slotColor, appointment.IsPrivate);
        SubjectLabel.TextColor = textColor;
        // The icons get the same text colour as the subject, so they stay readable on the new
        // background.
        AddIcons(appointment, textColor);
    }

    /// <summary>
    /// Collects glyphs for the flags in a fixed order plus plain-text markers, and trims the
    /// trailing space from each. For example, a bill reminder with an at-home visit gives the euro
    /// and home glyphs, and Count 1 on an online booking gives "1 @".
    /// </summary>
    private void AddIcons(TimeAppointment appointment, Color textColor)
    {
        string icons = string.Empty;
        string label = string.Empty;
        
        if (appointment.BillReminder)
        {
            icons += AwesomeV5.Icons[AwesomeCharV5.Euro] + " ";
        }

        if (!string.IsNullOrEmpty(appointment.Description))
        {
            icons += AwesomeV5.Icons[AwesomeCharV5.Info] + " ";
        }

        if (appointment.IsBlocked)
        {
            icons += AwesomeV5.Icons[AwesomeCharV5.Ban] + " ";
        }

        if (appointment.IsAtHome)
        {
            icons += AwesomeV5.Icons[AwesomeCharV5.Home] + " ";
        }

        if (appointment.Motives?.Any() == true)
        {
            icons += AwesomeV5.Icons[AwesomeCharV5.Briefcase] + " ";
        }

        if (appointment.Assets?.Any() == true)
        {
            icons += AwesomeV5.Icons[AwesomeCharV5.Cogs] + " ";
        }

        // The marker appears only when Count is exactly 1; any other count adds nothing.
        if (appointment.Count == 1)
        {
            label += "1 ";
        }

        if (appointment.IsFromOnline)
        {
            label += "@ ";
        }

        if (!string.IsNullOrEmpty(icons))
        {
            // Created once, in grid column 1; after that it is updated or hidden, never added
            // again.
            if (_icons is null)
            {
                _icons = new()
                {
                    Text = icons.Trim(),
                    TextColor = textColor,
                    Margin = new Thickness(0, 4, 0, 0)
                };
                Grid.SetColumn(_icons, 1);
                ContentGrid.Children.Add(_icons);
            }
            else
            {
                _icons.IsVisible = true;
                _icons.Text = icons.Trim();
                _icons.TextColor = textColor;
            }
        }
        else if (_icons is not null)
        {
            _icons.IsVisible = false;
        }

        if (!string.IsNullOrEmpty(label))
        {
            // Same create-once pattern, in grid column 2, with a small right margin.
            if (_label is null)
            {
                _label = new()
                {
                    Text = label.Trim(),
                    TextColor = textColor,
                    Margin = new Thickness(0, 0, 2, 0)
                };
                Grid.SetColumn(_label, 2);
                ContentGrid.Children.Add(_label);
            }
            else
            {
                _label.IsVisible = true;
                _label.Text = label.Trim();
                _label.TextColor = textColor;
            }
        }
        else if (_label is not null)
        {
            _label.IsVisible = false;
        }
    }

    /// <summary>
    /// Step is rows per hour, so 60 / Step is minutes per row. With StartHour 8, Step 4, RowHeight
    /// 20 and a 9:30 to 10:15 appointment: the shifted start is 90 minutes, so top = 90 × 21 / 15 =
    /// 126, height = 45 × 20 / 15 = 60, and HeightRequest is 61.
    /// </summary>
    private void PositionBox()
    {
        var endTime = _slotModel.Appointment.EndDateTime;
        var startTime = _slotModel.Appointment.StartDateTime;
        // Minutes are read from the shifted clock time, so a start before StartHour wraps: 7:00
        // with StartHour 8 reads as 23:00.
        var agendaStart = startTime.AddHours(-_agendaInfo.StartHour);
        var nMinutes = agendaStart.Hour * 60 + agendaStart.Minute;
        var onBasedMinute = 60 / _agendaInfo.Step;
        var topPosition = nMinutes * (_agendaInfo.RowHeight + 1) / onBasedMinute;
        var height = (endTime - startTime).TotalMinutes * _agendaInfo.RowHeight / onBasedMinute;

        UpdateWidth(_agendaInfo.ColumnWidth);
        HeightRequest = height + 1;
        HorizontalOptions = LayoutOptions.Start;
        VerticalOptions = LayoutOptions.Start;
        TranslationY = topPosition;
        // Shifted by one, so column position 0 lands in grid column 1.
        Grid.SetColumn(this, _columnPosition + 1);
        // Spans every row of the day, for example 8 to 18 with Step 4 gives 40 rows, so
        // TranslationY can place the box anywhere in that height.
        Grid.SetRowSpan(this, (_agendaInfo.EndHour - _agendaInfo.StartHour) * _agendaInfo.Step);
    }

    public void UpdateWidth(double columnWidth)
    {
        // Example: a width of 330 with NbOfSlotInParallel 2 gives 300 / 3 = 100 per slot, and
        // ColumnPosition 2 moves the box to X = 200.
        var slotWidth = (columnWidth - 30) / (_slotModel.NbOfSlotInParallel + 1);
        WidthRequest = slotWidth;
        TranslationX = slotWidth * _slotModel.ColumnPosition;
    }

    private async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        Clicked?.Invoke(sender, _slotModel.Appointment);
    }
}
