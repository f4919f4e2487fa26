/*
 * Shows a title, the data string and a QR code of that data, drawn inside a WebView by a
 * JavaScript library loaded from the device asset path. Tapping the SMS icon plays a tap
 * animation, then passes the message saved by the constructor to IDeviceApi.Text.
 */
using System;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Resources;
using Mobile.Forms.Core.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LannoTix.Views.UserControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QrCodeItemView
	{
		/// <summary>
		/// Saved so the tap handler can use it later.
		/// </summary>
		private readonly string _message;
		public QrCodeItemView(string title, string data, string message)
		{
			_message = message;

			InitializeComponent ();

			TitleLabel.Text = title;
			UrlLabel.Text = data;

			// Used as BaseUrl so the relative qrcode.min.js script reference resolves.
			var assetsPath = MobileUnity.Resolve<IDeviceApi>().GetAssetPath();

			// Pixel size for both QR width and height: 280 by default, 940 on iOS.
			var mwidth = 280;
			if (Device.RuntimePlatform == Device.iOS)
			{
				mwidth = 940;
			}

			// Doubled braces in the interpolated string emit literal braces for the JavaScript
			// options object.
			WebView.Source = new HtmlWebViewSource
			{
				Html =
					$"<div id=\"qrcode-1\" style=\"max-width:100%;\"></div>" +
					$"  <script src=\"qrcode.min.js\"></script>" +
		            $"<script type=\"text/javascript\">" +
		            $"    new QRCode(document.getElementById(\"qrcode-1\"), {{" +
		            $"        text: \"{data}\"," +
		            $"        colorDark: \"#62B2C7\"," +
		            $"        colorLight: \"#ffffff\"," +
		            $"        correctLevel: QRCode.CorrectLevel.M," +
		            $"        width: {mwidth}," +
		            $"        height: {mwidth}," +
		            $"    }});" +
		            $"</script>",
				BaseUrl = assetsPath
			};
		}

		async void SmsButtonIcon_OnTapped(object sender, EventArgs e)
		{
			// The animation finishes before Text is called.
			await AnimationHelper.TapButtonAnimation(sender);
			MobileUnity.Resolve<IDeviceApi>().Text("", _message);
		}
	}
}
