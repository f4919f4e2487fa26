using System;
using System.Threading.Tasks;
using Android.Host;
using FormsPlatform;
using LannoTix.Tests.Support;
using Xunit;
using Xunit.Abstractions;

namespace LannoTix.Tests.Jobs.PhoneSms
{
    public class ScratchA
    {
        private readonly ITestOutputHelper _out;
        public ScratchA(ITestOutputHelper o) => _out = o;

        [Fact]
        public async Task Explore()
        {
            await using var phone = await SmsPhone.StartAsync(Environment.GetEnvironmentVariable("SCRATCH_DENY") == null, Environment.GetEnvironmentVariable("SCRATCH_VERSION"));
            await phone.Book("Dupont", "0612345678", DateTime.Today.AddDays(1).AddHours(10));
            await phone.Book("Durand", "0698765432", DateTime.Today.AddDays(1).AddHours(11));
            _out.WriteLine(Screen.Show());
            foreach (var cmd in (Environment.GetEnvironmentVariable("SCRATCH") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var p = cmd.Split('=', 2);
                try
                {
                    switch (p[0])
                    {
                        case "signin": SmsPhone.SignIn(); break;
                        case "tap": Screen.Tap(p[1]); break;
                        case "back": Screen.Back(); break;
                        case "answer": Screen.Answer(p[1]); break;
                        case "type": var q = p[1].Split(':', 2); Screen.Type(q[0], q[1]); break;
                        case "pick": var r = p[1].Split(':', 2); Screen.Pick(r[0], r[1]); break;
                        case "grant": Phone.SetPermission(p[1], true); break;
                        case "wait": HeadlessPlatform.Wait(TimeSpan.FromSeconds(double.Parse(p[1]))); break;
                        case "outbox": Phone.Outbox.ForEach(s => _out.WriteLine(s.ToString())); break;
                    }
                }
                catch (Exception e) { _out.WriteLine("EXC " + e.Message); }
                _out.WriteLine(phone.Device.ToString()); phone.Device.GetStringBuilder().Clear();
                _out.WriteLine("> " + cmd);
                _out.WriteLine(Screen.Show());
            }
        }
    }
}
