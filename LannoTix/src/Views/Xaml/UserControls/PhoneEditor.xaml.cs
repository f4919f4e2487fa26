/*
 * Edits one PhoneNumber held in a parent list: SetPhone binds the number and keeps the list, and
 * the remove button deletes the number from that list, leaving any screen update to the list's
 * observers.
 */
using LannoTix.Models.Db;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls {
    using System;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneEditor : ContentView {
        PhoneNumber _phoneNumber;
        IList<PhoneNumber> _phoneNumbers;

        public PhoneEditor() {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP) {
                AwesomeButton.WidthRequest = 50;
            }

        }

        /// <summary>
        /// Call before the remove button is used; phones is the list that button removes phone
        /// from.
        /// </summary>
        public void SetPhone(PhoneNumber phone, IList<PhoneNumber> phones) {
            BindingContext = phone;
            _phoneNumber = phone;
            _phoneNumbers = phones;
        }


        private void RemoveButton_OnClicked(object sender, EventArgs e) {
            _phoneNumbers.Remove(_phoneNumber);
        }

        private void Picker_OnSelectedIndexChanged(object sender, EventArgs e) {

        }
    }
}
