/*
 * Draws one agenda appointment as a rounded box on a SkiaSharp canvas. PositionBox turns the
 * appointment's start and end times into a scaled rectangle, and it must run before Draw, which
 * reads X, Y, XMax and YMax. Draw fills and borders the box, lays status icons from the top-right
 * corner leftwards, and gives the subject text whatever width the icons leave. The AgendaPaints
 * object is shared and changed in place: each Draw overwrites its colours before painting.
 */
using System;
using System.Linq;
using Mobile.Core.Models.Font;
using Mobile.Core.Views.AwesomeV5;
using Mobile.Core.Views.Materials;
using Mobile.Forms.Core.Extensions;
using LannoTix.Helpers;
using LannoTix.Models;
using LannoTix.Models.Agenda;
using LannoTix.Models.Enums;
using LannoTix.Models.Local;
using LannoTix.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace LannoTix.Views.Xaml.Agenda.Canvas
{
	public class AgendaSlotCanvas
	{
		public float Width { get; private set; }
		public float Height { get; private set; }

		public float X { get; private set; }
		public float Y { get; private set; }

		public float XMax { get; private set; }
		public float YMax { get; private set; }

		private readonly AgendaInfoModel _agendaInfo;
		private readonly int _columnPosition;
		private readonly float _scalingFactor;
		private SlotColor _slotColor;
		private SKColor _backgroundColor;
		private SKColor _textColor;
		private SKColor _borderColor;

		private AgendaPaints _agendaPaints;

		public TimeSlotModel TimeSlot { get; }

		public AgendaSlotCanvas(TimeSlotModel timeSlot, AgendaInfoModel agendaInfo, AgendaPaints agendaPaints, int columnPosition, float scalingFactor)
		{
			_agendaPaints = agendaPaints;
			_scalingFactor = scalingFactor;
			_agendaInfo = agendaInfo;
			_columnPosition = columnPosition;
			TimeSlot = timeSlot;
		}

		/// <summary>
		/// Worked example with StartHour 8, Step 4 and RowHeight 20: a 9:30 start shifts to 1:30,
		/// so offset is 90 and step is 15, giving y = 90*20/15 = 120. A 45-minute length gives
		/// height 60, stored as 61 times _scalingFactor.
		/// </summary>
		public void PositionBox()
		{
			var appointmentStart =
				TimeSlot.Appointment.StartDateTime;
			var appointmentEnd =
				TimeSlot.Appointment.EndDateTime;
			var start = appointmentStart.AddHours(-_agendaInfo.StartHour);
			var offset = (start.Hour * 60 + start.Minute);
			var step = (60 / _agendaInfo.Step);
			var y = (offset * _agendaInfo.RowHeight) / step;
			var height = (appointmentEnd - appointmentStart).TotalMinutes *
				(_agendaInfo.RowHeight) / step;
			// The day column, less 30 units, is split evenly between the parallel slots. For
			// example, ColumnWidth 130 with NbOfSlotInParallel 1 gives 50 per slot.
			var columnWidth = (_agendaInfo.ColumnWidth - 30d) / (TimeSlot.NbOfSlotInParallel + 1);
			Width = (float)columnWidth * _scalingFactor;
			Height = (float)(height + 1) * _scalingFactor;
			// TimeSlot.ColumnPosition picks the parallel slot inside a day column, and
			// _columnPosition picks the day column; 55 is a fixed left offset. Continuing the
			// example, slot 1 in column 2 gives X = 50 + 55 + 260 = 365 before scaling.
			X = (float)(columnWidth * TimeSlot.ColumnPosition + 55d + _columnPosition * _agendaInfo.ColumnWidth);
			X *= _scalingFactor;
			Y = y * _scalingFactor;
			XMax = X + Width;
			YMax = Y + Height;
		}

		public void Draw(SKCanvas canvas, SKSize radius)
		{
			var appointment = TimeSlot.Appointment;
			_slotColor = GetSlotColor(appointment);
			_backgroundColor = Dictionaries
				.AppointmentStatusBackgroundColor(appointment.Status, _slotColor, appointment.IsPrivate).ToSKColor();
			_textColor = Dictionaries.AppointmentStatusTextColor(appointment.Status, _slotColor, appointment.IsPrivate).ToSKColor();
			_borderColor = (appointment.Status is
				AppointmentStatus.Available
				? MaterialColorEnum.Grey600.EnumToColor() : MaterialColorEnum.Grey400.EnumToColor())
				.ToSKColor();
			// The colours must be set before drawing because the paints are shared with every
			// other slot.
			_agendaPaints.Fill.Color = _backgroundColor;
			_agendaPaints.Text.Color = _textColor;
			_agendaPaints.AwesomeText.Color = _textColor;
			_agendaPaints.Border.Color = _borderColor;
			var rect = new SKRect(X, Y, XMax, YMax);
			canvas.DrawRoundRect(rect, radius, _agendaPaints.Fill);
			canvas.DrawRoundRect(rect, radius, _agendaPaints.Border);
			// Icons are drawn first so that their total width can be taken off the space left for
			// the subject.
			float width = DrawIcons(canvas, appointment);
			DrawSubject(canvas, appointment, (Width - width));
		}

		private void DrawSubject(SKCanvas canvas, TimeAppointment appointment,
			float width)
		{
			var appointmentSubject = appointment.Subject;
			if (string.IsNullOrEmpty(appointmentSubject))
			{
				return;
			}
			var xText = X + _agendaPaints.MarginLeft;
			var yText = Y + _agendaPaints.MarginTop;
			// A cancelled subject is slanted by skewing about the text origin; Save is paired with
			// the Restore after the strike line.
			if (appointment.Status == AppointmentStatus.Cancelled)
			{
				canvas.Save();
				canvas.Translate(xText, yText);
				canvas.Skew((float)Math.Tan(-Math.PI / 8.0), 0);
				canvas.Translate(-xText, -yText);
			}
			var bounds = new SKRect();
			var textWidth = _agendaPaints.Text.MeasureText(appointmentSubject, ref bounds);

			if (textWidth >= width)
			{
				// The cut is a proportional estimate less one character. For example, width 100,
				// textWidth 150 and 30 characters give 19 characters.
				var newLength = (int)((float)width / textWidth * appointmentSubject.Length) - 1;
				if (newLength > 0)
				{
					var newString = appointmentSubject.Substring(0, newLength);
					canvas.DrawText(newString, xText, yText, _agendaPaints.Text);
					// A second line is drawn only when the box is at least two text sizes tall.
					if (Height >= 2 * _agendaPaints.TextSize)
					{
						DrawLine2(canvas, appointmentSubject, newLength, bounds, xText, yText);
					}
				}
				else
				{
					if (Height >= 2 * _agendaPaints.TextSize)
					{
						DrawLine2(canvas, appointmentSubject, 0, bounds, xText, yText);
					}
				}
			}
			else
			{
				canvas.DrawText(appointmentSubject, xText, yText, _agendaPaints.Text);
			}
			if (appointment.Status == AppointmentStatus.Cancelled)
			{
				// bounds still holds the measurement of the whole subject, because DrawLine2
				// receives its own copy of the struct. The strike line is placed mid-height,
				// lowered by two scaled units.
				var middle = bounds.Top + (bounds.Bottom - bounds.Top) / 2.0f + _agendaPaints.ScalingFactor * 2;
				canvas.DrawLine(xText, yText + middle,
					xText + bounds.Right
					, yText + middle,
					_agendaPaints.Text);
				canvas.Restore();
			}
		}

		/// <summary>
		/// Continues the subject from newLength on a line one TextSize lower. It may use the full
		/// box Width because the icons sit only on the first line. If the proportional cut leaves
		/// nothing, no second line is drawn.
		/// </summary>
		private void DrawLine2(SKCanvas canvas, string appointmentSubject, int newLength,
			SKRect bounds, float xText, float yText)
		{
			var newStringForSecondLine = appointmentSubject.Substring(newLength);
			var newTextWidth = _agendaPaints.Text.MeasureText(newStringForSecondLine, ref bounds);
			if (newTextWidth >= Width)
			{
				newLength = (int)((float)Width / newTextWidth * newStringForSecondLine.Length) - 1;
				if (newLength <= 0)
				{
					return;
				}
				newStringForSecondLine = newStringForSecondLine.Substring(0, newLength);
			}
			canvas.DrawText(newStringForSecondLine, xText,
				yText + _agendaPaints.TextSize,
				_agendaPaints.Text);
		}

		/// <summary>
		/// Draws the flag icons in a fixed order, moving right to left from the top-right margin.
		/// It stops adding icons once the running width reaches Width minus 12 scaled units, and
		/// returns the width it used.
		/// </summary>
		private float DrawIcons(SKCanvas canvas, TimeAppointment appointment)
		{
			var y = (Y + _agendaPaints.MarginTop);
			var x = XMax - _agendaPaints.MarginRight;
			var maxWidth = (Width - _agendaPaints.ScalingFactor * 12);
			var width = 0F;
			if (appointment.BillReminder)
			{
				width += DrawChar(AwesomeCharV5.ClipboardList, canvas, ref x, y);
			}
			if (width >= maxWidth)
			{
				return width;
			}
			if (!string.IsNullOrEmpty(appointment.Description))
			{
				width += DrawChar(AwesomeCharV5.Stickynote, canvas, ref x, y);
			}
			if (width >= maxWidth)
			{
				return width;
			}
			if (appointment.IsBlocked)
			{
				width += DrawChar(AwesomeCharV5.Bell, canvas, ref x, y);
			}
			if (width >= maxWidth)
			{
				return width;
			}
			if (appointment.IsAtHome)
			{
				width += DrawChar(AwesomeCharV5.HouseMedical, canvas, ref x, y);
			}
			if (width >= maxWidth)
			{
				return width;
			}
			if (appointment.Motives?.Any() == true)
			{
				width += DrawChar(AwesomeCharV5.Clipboard, canvas, ref x, y);
			}
			if (width >= maxWidth)
			{
				return width;
			}
			if (appointment.Assets?.Any() == true)
			{
				width += DrawChar(AwesomeCharV5.Users, canvas, ref x, y);
			}
			if (width > maxWidth)
			{
				return width;
			}
			if (appointment.Count == 1)
			{
				// A count of exactly one is shown as the digit "1" in the text paint rather than
				// as an icon.
				width += DrawChar("1", canvas, ref x, y, _agendaPaints.Text);
			}
			if (width >= maxWidth)
			{
				return width;
			}
			if (appointment.IsFromOnline)
			{
				width += DrawChar(AwesomeCharV5.Link, canvas, ref x, y);
			}
			return width;
		}

		private float DrawChar(AwesomeCharV5 awesomeCharV5, SKCanvas canvas, ref float x, float y)
		{
			var c = AwesomeV5.Icons[awesomeCharV5];
			return DrawChar(c.ToString(), canvas, ref x, y, _agendaPaints.AwesomeText);
		}

		/// <summary>
		/// Draws the glyph at x, then moves x left by the glyph's measured width plus a gap of 5
		/// scaled units, ready for the next glyph.
		/// </summary>
		private float DrawChar(string c, SKCanvas canvas, ref float x, float y, SKPaint paints)
		{
			var size = new SKRect();
			paints.MeasureText(c, ref size);
			canvas.DrawText(c, x, y, paints);
			var width = size.Width + 5 * _scalingFactor;
			x = x - width;
			return width;
		}

		/// <summary>
		/// Picks the colour family that is passed to the status colour tables. With Asset it uses
		/// the asset with the lowest DisplayPriority, with AssetDesc the highest, and with Motive
		/// the first motive. A null or empty list, or a missing colour, falls back to Blue, and an
		/// unlisted AgendaColor value throws.
		/// </summary>
		private SlotColor GetSlotColor(TimeAppointment appointment)
		{
			var color = SlotColor.Blue;
			switch (_agendaInfo.AgendaColor)
			{
				case AgendaColor.Status:
					color = SlotColor.Blue;
					break;
				case AgendaColor.Asset:
					color = appointment.Assets?.OrderBy(x => x.DisplayPriority).FirstOrDefault()?.Color ??
					        SlotColor.Blue;
					break;
				case AgendaColor.AssetDesc:
					color = appointment.Assets?.OrderByDescending(x => x.DisplayPriority).FirstOrDefault()?.Color ??
					        SlotColor.Blue;
					break;
				case AgendaColor.Motive:
					color = appointment.Motives?.FirstOrDefault()?.Color ??
					        SlotColor.Blue;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			return color;
		}
	}

}
