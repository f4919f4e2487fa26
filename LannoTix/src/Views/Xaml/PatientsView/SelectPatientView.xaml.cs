/*
 * A grid control that lets the user pick or clear the patient on a SelectPatientViewModel taken
 * from its binding context. Tapping opens a modal popup whose callback passes the chosen patient
 * to that view model, and the clear button calls its ClearPatient.
 */
using System;
using System.Threading.Tasks;
using LannoTix.ViewModels.Patients;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LannoTix.Models.Db;

namespace LannoTix.Views.Xaml.PatientsView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPatientView : Grid
    {
        private bool _tapLock;
        private SelectPatientViewModel _vm;
        private String _noPatientText;

        public SelectPatientView ()
		{
			InitializeComponent ();
		}

        public string NoPatientText
        {
            get { return _noPatientText; }
            set
            {
                // Ordinal comparison skips the change notification and the span update when the
                // same text is set again.
                if (string.Equals(_noPatientText, value, StringComparison.Ordinal)) return;
                _noPatientText = value;
                OnPropertyChanged();
                NoPatientSpan.Text = value;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Other binding context types leave _vm as it was, so both button handlers keep using
            // the last matching view model.
            if (BindingContext is SelectPatientViewModel vm)
            {
                _vm = vm;
            }
        }

        private async void SelectPatient_OnClicked(object sender, EventArgs e)
        {
            // Ignores taps while the animation and modal push are running, so one tap opens only
            // one popup.
            if (_tapLock) return;

            _tapLock = true;

            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushModalAsync(new SelectPatientPopupView(NewDocumentCallBack));
            // Reset once the push finishes, not when the popup closes.
            _tapLock = false;
        }

        private Task NewDocumentCallBack(Patient arg)
        {
            _vm.SetPatient(arg);
            return Task.FromResult(0);
        }

        private void ClearPatient_OnClicked(object sender, EventArgs e)
        {
            _vm.ClearPatient();
        }
    }
}
