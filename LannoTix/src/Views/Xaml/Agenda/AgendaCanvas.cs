/*
 * Draws an agenda on a SkiaSharp surface: hour labels and row lines, one column per
 * AgendaDayModel, then a box for each appointment, and maps taps back to appointments. Setting
 * AppointmentsInfo calls Refresh, which builds the layout settings from UserSettings on its first
 * call, sets HeightRequest and invalidates the surface. Each paint counts the columns, then
 * BuildGrid sets the scaling factor and column width that BuildAgenda relies on, so the grid must
 * be drawn first. The drawn slots are kept in _slots for the tap lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LannoTix.Extensions;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Agenda;
using LannoTix.Models.Local;
using LannoTix.Views.Xaml.Agenda.Canvas;
using Mobile.Core.Extensions;
using Mobile.Core.Views.Materials;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace LannoTix.Views.Xaml.Agenda
{
    public class AgendaCanvas : SKCanvasView
    {
        /// <summary>
        /// Defaults to null, which paints a single empty column with no slots.
        /// </summary>
        public static readonly BindableProperty AppointmentsInfoProperty = BindableProperty.Create(
                
                propertyName: "AppointmentsInfo",
                returnType: typeof(IList<AgendaDayModel>),
                declaringType: typeof(AgendaCanvas),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay
            );
        
        
        /// <summary>
        /// Built once in Initialize; BuildGrid reads it, so Refresh must run before the first
        /// paint.
        /// </summary>
        private AgendaInfoModel _agendaInfo;
        private bool _isInitialize;
    
        /// <summary>
        /// Pixel width of each day column, recomputed on every paint from the surface width minus
        /// the hour column.
        /// </summary>
        private float _colWidthSkiaUnit ;
        private float _firstColumnWidthSkiaUnit;
                
        private readonly SKColor _grey500;
        private readonly SKColor _grey200;
        private readonly SKSize _radius;
        
        /// <summary>
        /// Static, so all instances share it; it keeps the scaling factor of the first paint that
        /// had appointments.
        /// </summary>
        private static AgendaPaints _agendaPaints;
        
        public IList<AgendaDayModel> AppointmentsInfo
        {
            get => (IList<AgendaDayModel>) GetValue(AppointmentsInfoProperty);
            set
            {
                // Equals on lists compares references unless the list type overrides it, so
                // changing the same list in place stops here.
                if (Equals(AppointmentsInfo, value)) return;

                SetValue(AppointmentsInfoProperty, value);
                OnPropertyChanged(nameof(AppointmentsInfo));
            }
        }

        
        /// <summary>
        /// One array per day column; entries stay null for appointments skipped outside the visible
        /// hours, hence the null check in the tap lookup.
        /// </summary>
        private AgendaSlotCanvas[][] _slots;
    
        


        int _nbColumns;
        float _scalingFactor;
        
        public AgendaCanvas()
        {
            _grey500 = Color.FromHex(MaterialColorEnum.Grey500.EnumToString()).ToSKColor();
            _grey200 = Color.FromHex(MaterialColorEnum.Grey200.EnumToString()).ToSKColor();
            _radius = new SKSize(5, 5);
        }
        
        /// <summary>
        /// Tap coordinates come in view units and are scaled to pixels, then each column is scanned
        /// in order for a box containing the point; only an appointment with a null PatientId is
        /// returned, otherwise the search moves to later columns and ends with null.
        /// </summary>
        public async Task<TimeAppointment> LocatedGestureRecognizerOnTapped(float x, float y, bool isLongTapped)
        {
            float xSkia = x * _scalingFactor;
            float ySkia = y * _scalingFactor;

            if (_slots == null) return null;

            foreach (List<AgendaSlotCanvas> _ in _slots.Select(slot => slot.ToList()))
            {
                AgendaSlotCanvas slotFound = _.Find(a => a != null && xSkia >= a.X && xSkia <= a.XMax && ySkia >= a.Y && ySkia <= a.YMax);
                
                if (slotFound != null && slotFound.TimeSlot.Appointment.PatientId == null)
                {
                    return slotFound.TimeSlot.Appointment;
                }
            }

            return null;
        }
        

        
        private void Initialize()
        {
            var settings = UserSettings.Current;
            _agendaInfo = new AgendaInfoModel(settings);
            
            // Example: RowHeight 20, Step 4, hours 8 to 18 gives 20 * 4 * 10 + 140 = 940.
            HeightRequest =  
                _agendaInfo.RowHeight * _agendaInfo.Step * ((_agendaInfo.EndHour - _agendaInfo.StartHour)) + 140;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            if (propertyName == "AppointmentsInfo")
            {
                Refresh();
            }
            
            base.OnPropertyChanged(propertyName);
        }

        public void Refresh()
        {
            if (!_isInitialize)
            {
                // The flag is set before Initialize so it runs only once.
                _isInitialize = true;
                Initialize();
            }

            InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            // A null or empty list still gives one column, so the column width division in
            // BuildGrid never divides by zero.
            _nbColumns = AppointmentsInfo?.Any() == true ? AppointmentsInfo.Count : 1;
            e.Surface.Canvas.Clear();

            BuildGrid(e);
           
            BuildAgenda(e);
            
            base.OnPaintSurface(e);
        }
        
        private void BuildGrid(SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKCanvas surface = e.Surface.Canvas;
            
            // Recomputed on every paint; the sizes and offsets below are in view units multiplied
            // by it.
            _scalingFactor = PointExtensions.ScalingFactor(this);
            float textSize = 18 * _scalingFactor;
            _firstColumnWidthSkiaUnit = 55 * _scalingFactor;
            
            // On désigne la police & couleur pour les heures
            var paintHour = new SKPaint
            {
                Color = _grey500,
                TextSize = textSize
            };
            
            // On designe les lignes horizontalent qui separe les plages horaires
            var paint = new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                Color = _grey200,
                StrokeWidth = _scalingFactor
            };
            
            // On dessine les separateurs d'heures et les lignes
            for (int i = _agendaInfo.StartHour; i < _agendaInfo.EndHour; i++)
            {
                // Each hour spans Step rows; with StartHour 8, Step 4, RowHeight 20 and a factor
                // of 2, hour 10 starts at 2 * 4 * 20 * 2 = 320 px.
                float extraY = ((i - _agendaInfo.StartHour) * _agendaInfo.Step) * _agendaInfo.RowHeight * _scalingFactor;

                // On dessine l'heure Text (8:00)
                surface.DrawText($"{i}:00", 5 * _scalingFactor, extraY + textSize, paintHour);
              
                // On dessine la ligne horizontale de separation
                for (int j = 0; j < _agendaInfo.Step; j++)
                {
                    float y0 = extraY + j * _agendaInfo.RowHeight * _scalingFactor;
                    // The first line of each hour crosses the label column too; the lines between
                    // hours start after it.
                    surface.DrawLine(j == 0 ? 0 : _firstColumnWidthSkiaUnit, y0, info.Width, y0, paint);
                }
            }

            // On dessine les lignes verticales
            _colWidthSkiaUnit = (info.Width - _firstColumnWidthSkiaUnit) / _nbColumns;
            // Stored back in view units on the model that is later passed to AgendaSlotHelper and
            // AgendaSlotCanvas.
            _agendaInfo.ColumnWidth = _colWidthSkiaUnit / _scalingFactor;

            for(int i = 0; i <= _nbColumns; i++)
            {
                // The last line is moved one stroke width left to stay on the surface; width 1000,
                // hour column 110, factor 2 and 3 columns put lines at 110, 406.7, 703.3 and 998.
                float x = i == _nbColumns ? _firstColumnWidthSkiaUnit + (i * _colWidthSkiaUnit) - _scalingFactor : (_firstColumnWidthSkiaUnit + (i * _colWidthSkiaUnit));
                surface.DrawLine(x, 0, x, info.Height, paint);
            }

        }
        
        private void BuildAgenda(SKPaintSurfaceEventArgs e)
        {
            SKCanvas surface = e.Surface.Canvas;

            // Clearing _slots makes the tap lookup return null when no appointments are shown.
            if(AppointmentsInfo?.Any() != true) { _slots = null; return; }

            if (_agendaPaints == null) _agendaPaints = new AgendaPaints(_scalingFactor);

            AgendaSlotHelper agendaSlotHelper = new AgendaSlotHelper(_agendaInfo);

            // Read again on each paint so a changed colour appears on the next redraw.
            _agendaInfo.AgendaColor = UserSettings.Current.AgendaColor;
            _slots = new AgendaSlotCanvas[AppointmentsInfo.Count][];
            for (int i = 0; i < AppointmentsInfo.Count; i++)
            {
                // Par Jour
                AgendaDayModel agendaDay = AppointmentsInfo[i];
                int count = agendaDay.Appointments.Count();
                _slots[i] = new AgendaSlotCanvas[count];
                if (count == 0) continue;

                TimeSlotWrapperModel agendaTimeSlotSortedByDateModel =
                    agendaSlotHelper.ComputeTimeSlotsForDay(agendaDay.Appointments);

                // Positions are computed on the wrapper just built, before any slot is drawn from
                // it.
                agendaSlotHelper.ComputeSlotPosition(agendaTimeSlotSortedByDateModel);

                for (int o = 0; o < agendaTimeSlotSortedByDateModel.TimeSlotModels.Count; o++)
                {
                    // Dans le cas  où l'on a des RDVs Bien placés et avec des places
                    TimeSlotModel rdvModel = agendaTimeSlotSortedByDateModel.TimeSlotModels[o];

                    var startDateTime = rdvModel.Appointment.StartDateTime;
                    var endDateTime = rdvModel.Appointment.EndDateTime;
                    
                    // An appointment starting before StartHour is skipped if it ends by StartHour,
                    // otherwise its start is set to StartHour; this writes to the appointment
                    // model itself.
                    if (startDateTime.Hour < _agendaInfo.StartHour)
                    {
                        if (endDateTime.Hour < _agendaInfo.StartHour || (endDateTime.Hour == _agendaInfo.StartHour && endDateTime.Minute <= 0)) continue;
                        rdvModel.Appointment.StartDateTime = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, _agendaInfo.StartHour, 0, 0);
                    }
                    // An end hour past EndHour is set to EndHour:00 unless the start is already at
                    // or past it; with EndHour 18, 17:00 to 19:30 becomes 17:00 to 18:00.
                    if (rdvModel.Appointment.EndDateTime.Hour > _agendaInfo.EndHour)
                    {
                        // On regarde si on à du start - fin de la journée
                        if (startDateTime.Hour >= _agendaInfo.EndHour) continue;
                        rdvModel.Appointment.EndDateTime = new DateTime(endDateTime.Year, endDateTime.Month, endDateTime.Day, _agendaInfo.EndHour, 0, 0);
                    }

                    // i is the day column the slot is laid out in.
                    AgendaSlotCanvas slot = new AgendaSlotCanvas(rdvModel, _agendaInfo, _agendaPaints, i, _scalingFactor);
                    slot.PositionBox();
                    slot.Draw(surface, _radius);

                    _slots[i][o] = slot;
                }
            }
        }
        
    }
}
