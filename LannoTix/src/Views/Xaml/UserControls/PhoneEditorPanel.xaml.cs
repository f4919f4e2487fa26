/*
 * Shows one PhoneEditor per item of a bindable ObservableCollection of phone numbers and keeps
 * that stack in step with the collection. Assigning PhoneNumbers runs the property-changed
 * callback, which calls SetPhones to move the CollectionChanged subscription to the new collection
 * and rebuild the panel. Single adds and removes are animated per item, while any other change
 * rebuilds everything. The add button and each editor's remove button only edit the collection, so
 * every visible change goes through PhonesOnCollectionChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Mobile.Forms.Core.Views.Utils;
using LannoTix.Models.Db;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.Xaml.UserControls {
    using System;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhoneEditorPanel : ContentView {

        ObservableCollection<PhoneNumber> _observablePhoneCollection;

        public PhoneEditorPanel() {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.UWP) {
                AwesomeButton.WidthRequest = 50;
            }
        }

        public static readonly BindableProperty PhoneNumbersProperty =
            BindableProperty.Create(
                "PhoneNumbers",
                typeof(ObservableCollection<PhoneNumber>),
                typeof(PhoneEditorPanel),
                null,
                BindingMode.TwoWay,
                propertyChanged: PhoneNumbersPropertyChanged);

        private static void PhoneNumbersPropertyChanged(BindableObject bindable, object oldValue, object newValue) {
            ((PhoneEditorPanel)bindable).SetPhones((ObservableCollection<PhoneNumber>)newValue);
        }

        public ObservableCollection<PhoneNumber> PhoneNumbers {
            get => (ObservableCollection<PhoneNumber>)GetValue(PhoneNumbersProperty);
            set {
                // An equal collection returns here, so OnPropertyChanged is not raised for an
                // unchanged value.
                if (Equals(PhoneNumbers, value)) {
                    return;
                }

                SetValue(PhoneNumbersProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// phones may be null, which leaves the panel empty. The old collection is unsubscribed
        /// first so its changes no longer reach this panel.
        /// </summary>
        public void SetPhones(ObservableCollection<PhoneNumber> phones) {
            if (_observablePhoneCollection != null) {
                _observablePhoneCollection.CollectionChanged -= PhonesOnCollectionChanged;
            }

            _observablePhoneCollection = phones;
            if (phones != null) {
                phones.CollectionChanged += PhonesOnCollectionChanged;
            }

            UpdatePanel();
        }

        private void UpdatePanel() {
            PhonePanel.Children.Clear();
            if (_observablePhoneCollection == null) {
                return;
            }
            // Each editor gets the whole collection so its remove button edits the list this panel
            // observes.
            foreach (var phone in _observablePhoneCollection) {
                var phoneNumber = new PhoneEditor();
                phoneNumber.SetPhone(phone, _observablePhoneCollection);
                PhonePanel.Children.Add(phoneNumber);
            }
        }

        async void PhonesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            switch (e.Action) {
                // New editors start at scale 0 and grow to 1 once added; awaiting inside the loop
                // makes several items of one event appear one after another.
                case NotifyCollectionChangedAction.Add: {
                    var addedItems = e.NewItems;
                    foreach (PhoneNumber newItem in addedItems) {
                        var phoneNumber = new PhoneEditor {Scale = 0};
                        phoneNumber.SetPhone(newItem, _observablePhoneCollection);
                        PhonePanel.Children.Add(phoneNumber);
                        await phoneNumber.SafeScaleAndVisibilityTo(1);
                    }
                    break;
                }
                case NotifyCollectionChangedAction.Remove: {
                    var removedItems = e.OldItems;
                    foreach (PhoneNumber removedItem in removedItems) {
                        foreach (var panelChild in PhonePanel.Children) {
                            // BindingContext is object, so this is a reference match against the
                            // removed PhoneNumber.
                            if (panelChild.BindingContext == removedItem) {
                                await panelChild.SafeScaleAndVisibilityTo(0);
                                // Breaking right after removal leaves the inner loop before it
                                // would enumerate the modified Children again.
                                PhonePanel.Children.Remove(panelChild);
                                break;
                            }
                        }
                    }
                    break;
                }
                // Replace, Move and Reset are not tracked item by item; the panel is rebuilt from
                // the current collection.
                default:
                    UpdatePanel();
                    break;
            }
        }

        private void Button_OnClicked(object sender, EventArgs e) {
            // The editor appears through the Add branch of PhonesOnCollectionChanged, not here.
            PhoneNumbers.Add(new PhoneNumber());
        }
    }
}
