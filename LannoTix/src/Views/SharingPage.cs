/*
 * Builds a single scrolling page that asks for feedback and invites sharing. Its buttons open a
 * contact form modally, start a mail with a fixed French subject and HTML body, or like a social
 * page. The constructor creates every element hidden (scale 0, or opacity 0 for the title and
 * thanks label), stacks them, and then calls Animate, which reveals them in a fixed order. Each
 * reveal waits TransitionDelay before it starts, so the controls pop in one after another. The
 * thanks label fades in last, after a longer pause.
 */
using System.Threading.Tasks;
using LannoTix.Views.PagesBase;
using LannoTix.Views.UserControls;
using LannoTix.Views.Utils;
using Xamarin.Forms;
using static Mobile.Core.Helpers.MobileUnity;
using Mobile.Core.Interfaces;
using Plugin.Messaging;
using LannoTix.Views.Xaml;
using AwesomeV5 = Mobile.Core.Views.AwesomeV5.AwesomeCharV5;

namespace LannoTix.Views
{
    public class SharingPage : ContentPageBase
    {
        private readonly AwesomButtonText _contactFormButton;
        private readonly Label _title;
        private readonly Label _subTitle;
        private readonly Label _subTitle2;
        private readonly View _facebookButtons;
        private readonly AwesomButtonText _sendMails;
        private readonly View _thanksLabel;
        /// <summary>
        /// Subject and HTML body handed to the device mail API by the mail button; the body
        /// contains markup and links.
        /// </summary>
        private const string MailTitle = "Je souhaite te faire découvrir MonRdvKiné";
        private const string MailBody =
            "<div>" +
            "<p>Salut, <br/><br/>" +
            "Je souhaite partager avec toi mon expérience avec MonRdvKiné. C'est un agenda connecté pour faciliter le quotidien des kinés. Cela inclut le partage avec les collègues, les applications mobiles, le rappel automatique par SMS, la prise de rdv en ligne configurable, un site internet, la proposition de rdv par mail ou sms pour combler un trou. Ça facilite bien les relations au sein du cabinet et avec les patients pour diminuer les coups de fil.</p>" +
            "<p>Tu peux découvrir l'application à cette adresse <a href=\"https://agenda.example/App/Agenda\">https://agenda.example/App/Agenda</a>. " +
            "Tu as également une application mobile <a href=\"https://itunes.apple.com/fr/app/example-app/id000000000?l=fr&ls=1&mt=8\">iPhone</a>, <a href=\"https://play.google.com/store/apps/details?id=com.example.app.android&hl=fr_FR\">Android</a> et <a href=\"http://www.windowsphone.com/fr-fr/store/app/example-app/00000000-0000-0000-0000-000000000000\">Windows Phone</a>. J'espère que ça te plaira.</p>" +
            "<p>À bientôt!</p>" +
            "</div>";

        //We dont translate since this is a personnal message (not very professionnal)
        public SharingPage()
        {
            Title = "MonRdvKiné";

            _title = new Label
            {
                Text = "Vos impressions sont les bienvenues",
                TextColor = Theme.TitleColor,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = Device.Styles.TitleStyle,
                Opacity = 0
            };

            // Starts at scale 0, like the other middle controls, so AnimateIn can grow it to full
            // size.
            _subTitle = new Label
            {
                Text = "MonRdvKiné est une application développée spécialement pour les kinés. Pour faire des critiques ou des remarques, j'utilise le formulaire suivant :",
                HorizontalTextAlignment = TextAlignment.Center,
                Scale = 0,
            };

            // Opens the contact form as a modal page over this one.
            _contactFormButton = new AwesomButtonText("Formulaire", AwesomeV5.CommentsRegular, new Command(o => Navigation.PushModalAsync(new ContactView()))) {
                Scale = 0
            };

            _subTitle2 = new Label
            {
                Text = "Pour faire connaitre l'application à mes connaissances et mon réseau, : ",
                HorizontalTextAlignment = TextAlignment.Center,
                Scale = 0,
            };

            _facebookButtons = Facebook();
            _sendMails = new AwesomButtonText("J'envoie des mails", AwesomeV5.EnvelopeOpen, new Command(o =>
            {
                // Resolves the IDeviceApi service at tap time and passes an empty recipient along
                // with the fixed subject and body.
                Resolve<IDeviceApi>().Mail(string.Empty, MailTitle, MailBody, true);
            }))
            {
                Scale = 0
            };

            // Right-aligned and fully transparent until Animate fades it in at the very end.
            _thanksLabel = new Label()
            {
                Text = "Merci!",
                TextColor = Theme.ThemeColor,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 24,
                Margin = new Thickness(12, 12),
                Opacity = 0
            };

            var mainLayout = new StackLayout
            {
                Padding = new Thickness(10, Device.RuntimePlatform == Device.iOS ? 20 : 0, 10, 10),
                Children =
                {
                    _title,
                    _subTitle,
                    _contactFormButton,
                    _subTitle2,
                    _sendMails,
                    _facebookButtons,
                    _thanksLabel,
                }
            };

            Content = new ScrollView
            {
                Content = mainLayout
            };

            // Runs fire-and-forget from the constructor: it returns at its first await, and the
            // rest of the sequence plays out afterwards.
            Animate();
        }

        /// <summary>
        /// Integer arithmetic in milliseconds: an AnimationSpeed of 300 gives 600 / 3 = 200, while
        /// 250 gives 500 / 3 = 166 with the fraction dropped.
        /// </summary>
        private static readonly int TransitionDelay = App.AnimationSpeed * 2 / 3;

        private async void Animate()
        {
            // Moves the still-invisible title 100 units up in 50 ms, so once it is made visible it
            // slides down into place.
            await this._title.TranslateTo(0, -100, 50, Easing.SinIn);
            this._title.Opacity = 1;
            await this._title.TranslateTo(0, 0, (uint)App.AnimationSpeed, Easing.SinIn);
            await AnimateIn(this._subTitle);
            await AnimateIn(this._contactFormButton);
            await AnimateIn(this._subTitle2);
            await AnimateIn(this._sendMails);
            await AnimateIn(this._facebookButtons);
            // Waits six transition delays, for example 1200 ms when TransitionDelay is 200, before
            // the thanks label starts a fade lasting four AnimationSpeed periods that is not
            // awaited.
            await Task.Delay(6 * TransitionDelay);
            this._thanksLabel.FadeTo(1, (uint)(4 * App.AnimationSpeed), Easing.SinIn);
        }

        protected static async Task AnimateIn(VisualElement elem)
        {
            await Task.Delay(TransitionDelay);
            // The scale is not awaited, so the caller waits only for the delay, and later elements
            // grow while earlier ones are still scaling.
            elem.ScaleTo(1, (uint)App.AnimationSpeed, Easing.SinIn);
        }

        private static View Facebook()
        {
            var likeButton = new AwesomButtonText("J'aime", AwesomeV5.UsersSolid, new Command(o =>
            {
                // Asks the device service, resolved on each tap, to like the fixed page address.
                Resolve<IDeviceApi>().LikeFacebookPage("https://www.facebook.com/examplepage");
            })) { Margin = new Thickness(0, 0, 8, 0) };
            likeButton.SetBackgroundColor(Theme.LinkColor);
            likeButton.SetTextColor(Color.White);

            // The like button sits alone in column 0 of two equal star columns, so it takes the
            // left half of the width; the grid itself starts at scale 0 for AnimateIn.
            var grid = new Grid { Children = { { likeButton, 0, 0 } }, Scale = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            return grid;
        }
    }
}
