using Xamarin.Forms;

namespace LannoTix.Extensions
{
    internal static class LocalImageSource
    {
        private const string ProjectName = "LannoTix.Images.";

        /// <summary>
        /// The filename is appended to the embedded resource prefix, e.g. "logo.png" becomes
        /// "LannoTix.Images.logo.png".
        /// </summary>
        public static ImageSource FromFile(string filename)
        {
            return ImageSource.FromResource(ProjectName + filename, typeof(App));
        }
    }
}
