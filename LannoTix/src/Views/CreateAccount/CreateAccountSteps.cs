/*
 * Assembles the account-creation popup from five steps that all share one CreateAccountViewModel,
 * so values typed in earlier steps reach the summary through bindings. The view model also becomes
 * the popup's binding context, and SetContent runs only after the children and colours are set.
 */
using LannoTix.Views.Utils;
using Xamarin.Forms;
using LannoTix.ViewModels.Account;
using LannoTix.Views.UserControls;
// ReSharper disable VirtualMemberCallInConstructor

namespace LannoTix.Views.CreateAccount
{
    public class CreateAccountSteps : ActionPopupStepByStep
    {
        public CreateAccountSteps()
        {
            var vm = new CreateAccountViewModel();

            Children.Add(new CreateAccountStep1(this, vm));
            Children.Add(new CreateAccountStep2(this, vm));
            Children.Add(new CreateAccountStep3(this, vm));
            Children.Add(new CreateAccountSummary(this, vm));
            Children.Add(new CreateAccountResult(this, vm));

            BindingContext = vm;
            HeaderBackground = Theme.BarTintColor;
            BackgroundColor = Theme.FormBackgroundColor;

            DisablePageInAnimation = true;
            PopupTitle = "Créer un compte";
            SetContent();
        }

        
    }
}
