#pragma warning disable 1591

namespace LannoTix {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("AppWpf.xaml")]
    public partial class AppWpf : global::Xamarin.Forms.Application {
        
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<AppWpf>(this, typeof(AppWpf));
        }
    }
}
#pragma warning restore 1591
