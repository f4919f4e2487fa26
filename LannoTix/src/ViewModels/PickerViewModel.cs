using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Models;
using Mobile.Core.Views;

namespace LannoTix.ViewModels
{
    /// <summary>
    /// A choice of one key, shown by PickerView; its radio items write the chosen key back to
    /// SelectedKey.
    /// </summary>
    public class PickerViewModel<T> : PropertyNotification, IPickerViewModel
    {
        private T _selectedKey;
        private string _selectedText;

        public event EventHandler Selected;

        public string Title { get; set; }

        public List<PickerItem<T>> Items { get; set; }

        public T SelectedKey
        {
            get => _selectedKey;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_selectedKey, value)) return;
                _selectedKey = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Display text of SelectedKey, as of the last SetText.
        /// </summary>
        public string SelectedText
        {
            get => _selectedText;
            private set
            {
                if (_selectedText == value) return;
                _selectedText = value;
                RaisePropertyChanged();
            }
        }

        public void SetText()
        {
            SelectedText = Items.FirstOrDefault(x => EqualityComparer<T>.Default.Equals(x.Key, SelectedKey))?.DisplayValue;
        }

        public void RaiseSelected()
        {
            SetText();
            Selected?.Invoke(this, EventArgs.Empty);
        }
    }
}
