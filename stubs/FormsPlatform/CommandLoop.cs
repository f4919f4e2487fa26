// Stand-in for the person in front of the device: reads one command a line (from stdin or a script file),
// runs it on the headless platform and prints the screen after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace FormsPlatform
{
    public class CommandLoop
    {
        readonly TextWriter _output;
        readonly Dictionary<string, (string Help, Func<string[], Task> Run)> _commands =
            new Dictionary<string, (string, Func<string[], Task>)>(StringComparer.OrdinalIgnoreCase);

        public CommandLoop(TextWriter output)
        {
            _output = output;
            Add("show", "show                 prints the screen", a => Task.CompletedTask);
            Add("tap", "tap TARGET           taps an element (x:Name, AutomationId, text or icon name; unnamed ones by type: CalendarRow[3]) or a list row: [2], list[2]", a => Input(() => Screen.Tap(Arg(a, 0))));
            Add("type", "type TARGET TEXT     types into an entry or editor (unnamed ones: entry[0], editor[1])", a => Input(() => Screen.Type(Arg(a, 0), string.Join(" ", a.Skip(1)))));
            Add("pick", "pick TARGET ITEM     picks a picker item (text or index), a date or a time (unnamed ones: date[0], time[1])", a => Input(() => Screen.Pick(Arg(a, 0), string.Join(" ", a.Skip(1)))));
            Add("pull", "pull [TARGET]        pulls the pull-to-refresh layout or list on the screen (or the one named): it refreshes", a => Input(() => Screen.Pull(a.FirstOrDefault())));
            Add("answer", "answer BUTTON        answers the alert or action sheet", a => Input(() => Screen.Answer(string.Join(" ", a))));
            Add("back", "back                 the back button", a => Input(Screen.Back));
            Add("wait", "wait [SECONDS]       lets time pass (timers, background work), 1 s by default",
                a => Input(() => HeadlessPlatform.Wait(TimeSpan.FromSeconds(a.Length > 0 ? double.Parse(a[0], System.Globalization.CultureInfo.InvariantCulture) : 1))));
            Add("help", "help                 lists the commands", a =>
            {
                foreach (var command in _commands.Values)
                    _output.WriteLine("  " + command.Help);
                return Task.CompletedTask;
            });
            Add("quit", "quit                 ends the program", a => Task.CompletedTask);
        }

        /// <summary>Adds a host-specific command; it runs on the main thread, then the app runs until idle.</summary>
        public void Add(string name, string help, Func<string[], Task> run) => _commands[name] = (help, run);

        public Task Run(TextReader input)
        {
            var echo = input != Console.In || Console.IsInputRedirected;
            HeadlessPlatform.RunUntilIdle();
            _output.Write(Screen.Show());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (echo)
                    _output.WriteLine("> " + line);
                var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
                if (Same(words[0], "quit") || Same(words[0], "exit"))
                    break;
                if (!_commands.TryGetValue(words[0], out var command))
                {
                    _output.WriteLine($"! Unknown command '{words[0]}' (help lists them)");
                    continue;
                }
                try
                {
                    HeadlessPlatform.Execute(() => command.Run(words.Skip(1).ToArray()));
                }
                catch (Exception e)
                {
                    _output.WriteLine("! " + e.Message);
                }
                if (!Same(words[0], "help"))
                    _output.Write(Screen.Show());
            }
            return Task.CompletedTask;
        }

        static Task Input(Action input)
        {
            input();
            return Task.CompletedTask;
        }

        static string Arg(string[] args, int index) =>
            args.Length > index ? args[index] : throw new ArgumentException("Missing argument (help lists the commands)");

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
