/*
 * Frame that lays out a form on a grid. Column 0 holds right-aligned labels and column 1 holds the
 * inputs. The caller picks the row for each field. The Add methods create labels, entries,
 * password entries and pickers, bind them to the source properties or callbacks, and place them in
 * the given row. LabelColor and EntryColor are read when each control is created, so changing them
 * later does not restyle controls already added.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using LannoTix.Views.Renderers;
using Xamarin.Forms;
using LannoTix.Extensions;
using System.Linq;
using Color = Xamarin.Forms.Color;

namespace LannoTix.Views.Utils
{
    public class Form : Frame
    {
        /// <summary>
        /// rowCount auto-height rows are created up front. Rows given to the Add methods are
        /// expected to lie within 0 to rowCount-1.
        /// </summary>
        public Form(int rowCount)
        {
            LabelColor = Color.FromHex("063a4a");
            EntryColor = Color.FromHex("#3c3c3c");

            _grid = new Grid();

            // The label column is as wide as its widest label, and the input column takes all the
            // remaining width.
            _grid.AddColumn(0, GridUnitType.Auto);
            _grid.AddColumn(1, GridUnitType.Star);
            _grid.AddRows(rowCount, GridUnitType.Auto);

            BackgroundColor = Color.White;
            Content = _grid;
            HasShadow = false;
        }

        private readonly Grid _grid;

        public Color LabelColor
        {
            get { return _labelColor; }
            set
            {
                if (_labelColor == value) return;
                _labelColor = value;
                OnPropertyChanged(nameof(LabelColor));
            }
        }

        /// <summary>
        /// The password entry goes in column 1 only. Add its label separately with AddLabel.
        /// </summary>
        public void AddPasswordEntry<T>(int top, Expression<Func<T, object>> sourceProperty)
        {
            Entry entryBuild;
            // Android uses a plain Entry with a fixed text color. Other platforms use CustomEntry
            // with its borders hidden and autocorrect disabled. Neither branch uses EntryColor.
            if (Device.RuntimePlatform == Device.Android)
            {
                entryBuild = new Entry
                {
                    IsPassword = true,
                    TextColor = Color.FromHex("063a4a"),
                };
            }
            else
            {
                entryBuild= new CustomEntry
                {
                    HideBorders = true,
                    DisableAutoCorrect = true,
                    IsPassword = true
                };
            }
            entryBuild.SetBinding(Entry.TextProperty, sourceProperty);
            _grid.Children.Add(entryBuild, 1, top);
        }


        public void AddEntry<T>(int top, Expression<Func<T, object>> sourceProperty, string placeholder, Keyboard keyboard = null)
        {
            var entry = new CustomEntry
            {
                HideBorders = true,
                DisableAutoCorrect = true,
                Placeholder = placeholder,
                TextColor = EntryColor
            };
            // A null keyboard leaves the entry's default keyboard in place.
            if (keyboard != null)
            {
                entry.Keyboard = keyboard;
            }
            entry.SetBinding(Entry.TextProperty, sourceProperty);
            _grid.Children.Add(entry, 1, top);
        }

        public void AddLabel(int top, string text)
        {
            var label = new Label { Text = text, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, TextColor = LabelColor };
            _grid.Children.Add(label, 0, top);
        }

        /// <summary>
        /// Calls the overload below with an empty placeholder.
        /// </summary>
        public void AddLine<T>(int top, string label, Expression<Func<T, object>> source, Keyboard keyboard = null)
        {
            AddLine(top, label, source, string.Empty, keyboard);
        }

        /// <summary>
        /// Puts the label and the entry in the same row, for example row 2 gets the label in column
        /// 0 and the entry in column 1.
        /// </summary>
        public void AddLine<T>(int top, string label, Expression<Func<T, object>> source, string placeholder, Keyboard keyboard = null)
        {
            AddLabel(top, label);
            AddEntry(top, source, placeholder, keyboard);
        }
		private Color _labelColor;
        private Color _entryColor;

        public Color EntryColor
        {
            get { return _entryColor; }
            set
            {
                if (_entryColor == value) return;
                _entryColor = value;
                OnPropertyChanged(nameof(EntryColor));
            }
        }

        /// <summary>
        /// Picker items follow the dictionary's enumeration order. The item whose key equals
        /// defaultValue starts selected. If no key matches, the index stays at the picker's default
        /// of no selection. For example, with {A:"Oui", B:"Non"} and default B, index 1 is
        /// selected.
        /// </summary>
        public void AddPickerLine<T>(int top, string label, Action<T> source, Dictionary<T, string> values, T defaultValue)
        {
            AddLabel(top, label);

            var picker = new Picker { Title = label, VerticalOptions = LayoutOptions.CenterAndExpand, TextColor = EntryColor };
            var selected = 0;
            foreach (var keyValuePair in values)
            {
                picker.Items.Add(keyValuePair.Value);
                if (keyValuePair.Key.Equals(defaultValue))
                {
                    picker.SelectedIndex = selected;
                }
                selected++;
            }
            _grid.Children.Add(picker, 1, top);
            // The handler is attached after the default is set, so the initial selection does not
            // call source. Only a later change passes the chosen key to it.
            picker.SelectedIndexChanged += (sender, args) =>
                {
                    // Index -1 means the selection was cleared, so source is not called.
                    if (picker.SelectedIndex != -1)
                    {
                        var name = picker.Items[picker.SelectedIndex];
                        // The key is found again by its display text. If two keys share the same
                        // text, the first one in enumeration order is returned.
                        var val = values.First(x => x.Value == name);
                        source(val.Key);
                    }
                };
        }
    }
}
