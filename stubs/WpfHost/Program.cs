// Stand-in for the part Xamarin.Forms.Platform.WPF plays in the desktop program: Forms.Init on the headless platform,
// the desktop head's main window (its services, then LoadApplication(new AppWpf())), and the window's input read as
// commands, one a line, from stdin or from the script file given as the first argument.
using System;
using System.IO;
using FormsPlatform;
using LannoTix.Desktop;
using Xamarin.Forms;

namespace WpfHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HeadlessPlatform.Init(Device.WPF);
            new MainWindow();
            using (var input = args.Length > 0 ? File.OpenText(args[0]) : Console.In)
                new CommandLoop(Console.Out).Run(input).GetAwaiter().GetResult();
        }
    }
}
