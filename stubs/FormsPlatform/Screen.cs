// Stand-in for the native screen of a Forms platform: shows the page on top as text and takes a person's input
// (taps, typing, picking, answering alerts, the back button), then runs the main-thread queue until the app is idle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    public static class Screen
    {
        static readonly FieldInfo ScopeNames = typeof(NameScope).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance);

        public static string Show()
        {
            var sb = new StringBuilder();
            var chain = HeadlessPlatform.Chain();
            if (chain.Count == 0)
                return "(no page)" + Environment.NewLine;
            sb.Append("== ").Append(string.Join(" > ", chain.Select(p => p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " \"" + p.Title + "\""))));
            sb.AppendLine(chain.Any(p => p.IsBusy) ? " [busy]" : "");
            var tabs = chain.OfType<MultiPage<Page>>().LastOrDefault();
            if (tabs != null)
                sb.AppendLine("Tabs: " + string.Join("  ", tabs.Children.Select(c => (c == tabs.CurrentPage ? "[*" : "[") + c.Title + "]")));
            var toolbar = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (toolbar.Count > 0)
                sb.AppendLine("Toolbar: " + string.Join("  ", toolbar.Select(t => "[" + Text(t) + "]")));
            var elements = Walk(chain[chain.Count - 1], false).ToList();
            var names = Names(elements, Walk(chain[chain.Count - 1], true));
            foreach (var line in elements.Select(e => Line(e, names)).Where(l => l != null))
                sb.AppendLine(line);
            foreach (var dialog in HeadlessPlatform.Dialogs)
                sb.AppendLine(dialog is AlertArguments a
                    ? $"Alert: {a.Title} — {a.Message}  [{a.Accept ?? a.Cancel}]" + (a.Accept == null ? "" : $" [{a.Cancel}]")
                    : Sheet((ActionSheetArguments)dialog));
            while (HeadlessPlatform.Notices.TryDequeue(out var notice))
                sb.AppendLine("! " + notice);
            return sb.ToString();
        }

        /// <summary>Taps a button, toolbar item, tab, switch, check box, gesture recognizer, cell or list row ("[2]", "list[2]");
        /// a view that carries a located tap recognizer also gets the tap's place, as a renderer sends it.</summary>
        public static void Tap(string target) => Do(() =>
        {
            var row = Regex.Match(target, @"^(.*)\[(\d+)\]$");
            var named = row.Success ? Find(target, CanTap, true) : null;
            if (row.Success && named == null)
            {
                var list = (ListView)Find(row.Groups[1].Value == "" ? null : row.Groups[1].Value, e => e is ListView);
                var rows = Rows(list).Where(r => !r.Header).ToList();
                var index = int.Parse(row.Groups[2].Value);
                if (index >= rows.Count)
                    throw new ArgumentException($"The list has {rows.Count} rows");
                TapRow(list, rows[index].Cell);
                return;
            }
            var e = named ?? Find(target, CanTap);
            TapElement(e, target);
            TapLocated(e);
        });

        /// <summary>Pulls a pull-to-refresh layout, or a list that takes the pull, down as a finger does, so that it refreshes.</summary>
        public static void Pull(string target) => Do(() =>
        {
            var layout = Find(target, e => e.GetType().GetMethod("Pull", System.Type.EmptyTypes) != null || e is ListView l && l.IsPullToRefreshEnabled);
            if (layout is IListViewController list)
                list.SendRefreshing();
            else
                ((Action)Delegate.CreateDelegate(typeof(Action), layout, "Pull"))();
        });

        /// <summary>Types into an entry, editor or search bar (found by name, text or placeholder).</summary>
        public static void Type(string target, string text) => Do(() =>
        {
            var input = (InputView)Find(target, e => e is InputView);
            if (!input.IsEnabled || input.IsReadOnly)
                throw new InvalidOperationException($"'{target}' is read-only");
            // The whole text is set in one step, with no MaxLength limit, so TextChanged fires
            // once and Focused, Unfocused and Completed never fire; on a device the entry takes
            // focus, its text changes key by key and the renderer stops input at MaxLength.
            input.Text = text;
        });

        /// <summary>Picks a picker item (by text or index), a date or a time.</summary>
        public static void Pick(string target, string item) => Do(() =>
        {
            switch (Find(target, e => (e is Picker || e is DatePicker || e is TimePicker) && ((View)e).IsEnabled))
            {
                case Picker p:
                    var index = p.Items.ToList().FindIndex(i => Same(i, item));
                    if (index < 0 && !(int.TryParse(item, out index) && index < p.Items.Count))
                        throw new ArgumentException($"No item '{item}' in {{{string.Join("|", p.Items)}}}");
                    p.SelectedIndex = index;
                    break;
                case DatePicker d:
                    d.Date = DateTime.Parse(item, CultureInfo.CurrentCulture).Date;
                    break;
                case TimePicker t:
                    t.Time = TimeSpan.Parse(item, CultureInfo.InvariantCulture);
                    break;
            }
        });

        /// <summary>Answers the alert or action sheet on top with one of its buttons.</summary>
        public static void Answer(string button) => Do(() =>
        {
            var dialog = HeadlessPlatform.Dialogs.LastOrDefault() ?? throw new InvalidOperationException("No alert on the screen");
            if (dialog is AlertArguments a)
            {
                if (!Same(button, a.Accept) && !Same(button, a.Cancel))
                    throw new ArgumentException($"The alert has no button '{button}'");
                HeadlessPlatform.Dialogs.Remove(a);
                a.SetResult(Same(button, a.Accept));
                return;
            }
            var sheet = (ActionSheetArguments)dialog;
            var choice = sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).FirstOrDefault(b => b != null && Same(b, button))
                ?? throw new ArgumentException($"The action sheet has no button '{button}'");
            HeadlessPlatform.Dialogs.Remove(sheet);
            sheet.SetResult(choice);
        });

        /// <summary>The back button: closes an alert, else the page on top handles it (navigation pop, modal pop).</summary>
        public static void Back() => Do(() =>
        {
            var dialog = HeadlessPlatform.Dialogs.LastOrDefault();
            HeadlessPlatform.Dialogs.Remove(dialog);
            if (dialog is AlertArguments a)
                a.SetResult(false);
            else if (dialog is ActionSheetArguments s)
                s.SetResult(s.Cancel);
            else if (!HeadlessPlatform.Chain().First().SendBackButtonPressed())
                HeadlessPlatform.Notices.Enqueue("Back: the application goes to the background");
        });

        static void Do(Action input) => HeadlessPlatform.Execute(() =>
        {
            input();
            return Task.CompletedTask;
        });

        static string Sheet(ActionSheetArguments s) =>
            $"ActionSheet: {s.Title} " + string.Join(" ", s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null).Select(b => "[" + b + "]"));

        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>The visible elements in order; list rows come as their cells, with their views when searching.</summary>
        static IEnumerable<Element> Walk(Element e, bool search)
        {
            if (e is VisualElement v && (!v.IsVisible || LeftOut(v)))
                yield break;
            yield return e;
            IEnumerable<Element> children = e.LogicalChildren;
            if (e is ListView list)
                children = new[] { list.HeaderElement }.Concat(Rows(list).Select(r => (Element)r.Cell)).Concat(new[] { list.FooterElement }).Where(c => c != null);
            else if (e is Cell)
                children = search && e is ViewCell cell && cell.View != null ? new Element[] { cell.View } : new Element[0];
            foreach (var child in children.ToList())
                foreach (var d in Walk(child, search))
                    yield return d;
        }

        /// <summary>A view that a layout of the app's own gave no place on the screen while it placed others (a strip shows the
        /// days that fit); Forms' layouts place every visible child.</summary>
        static bool LeftOut(VisualElement v) =>
            v.Width < 0 && v.Parent is Layout l && l.LogicalChildren.OfType<VisualElement>().Any(c => c.Width >= 0)
            && l.GetType().GetMethod("LayoutChildren", BindingFlags.NonPublic | BindingFlags.Instance).DeclaringType.Assembly != typeof(Layout).Assembly;

        static List<(Cell Cell, int Group, int Index, bool Header)> Rows(ListView list)
        {
            var rows = new List<(Cell, int, int, bool)>();
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (var i = 0; i < items.Count; i++)
            {
                if (!list.IsGroupingEnabled)
                {
                    rows.Add((items[i], -1, i, false));
                    continue;
                }
                var group = items.GetGroup(i);
                rows.Add((group.HeaderContent, i, -1, true));
                for (var j = 0; j < group.Count; j++)
                    rows.Add((group[j], i, j, false));
            }
            return rows;
        }

        /// <summary>x:Names from the XAML name scopes met on the way; the outer scope (the page's) names first. Date and time
        /// pickers, entries and editors with no name of their own go by their place among all those of the page, list rows included: date[0],
        /// time[1], entry[2], editor[0]…; so do views with a tap gesture and no text on them, by their type: CalendarRow[3].</summary>
        static Dictionary<object, string> Names(IEnumerable<Element> elements, IEnumerable<Element> all)
        {
            var names = new Dictionary<object, string>();
            foreach (var scope in elements.Select(e => NameScope.GetNameScope(e)).OfType<NameScope>().Distinct())
                foreach (var pair in (Dictionary<object, string>)ScopeNames.GetValue(scope))
                    names.TryAdd(pair.Key, pair.Value);
            // A name that several fields share (each copy of a control has its own scope) names none of them.
            var shared = names.GroupBy(p => p.Value).Where(g => g.Count() > 1).SelectMany(g => g.Select(p => p.Key)).ToHashSet();
            foreach (var kind in all.Where(e => Kind(e) != null).GroupBy(Kind))
                foreach (var (field, i) in kind.Select((p, i) => (p, i)).Where(p => string.IsNullOrEmpty(p.p.AutomationId)))
                    if (!names.ContainsKey(field) || shared.Contains(field))
                        names[field] = $"{kind.Key}[{i}]";
            foreach (var kind in all.Where(e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any()).GroupBy(e => e.GetType().Name))
                foreach (var (view, i) in kind.Select((v, i) => (v, i)).Where(v => string.IsNullOrEmpty(v.v.AutomationId) && Walk(v.v, true).All(x => Text(x) == "")))
                    names.TryAdd(view, $"{kind.Key}[{i}]");
            return names;
        }

        static string Kind(Element e) => e switch { DatePicker _ => "date", TimePicker _ => "time", Entry _ => "entry", Editor _ => "editor", _ => null };

        static string Line(Element e, Dictionary<object, string> names)
        {
            var id = names.TryGetValue(e, out var name) ? "#" + name : string.IsNullOrEmpty(e.AutomationId) ? "" : "#" + e.AutomationId;
            var off = e is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Cell c when c.Parent is ListView list:
                    var rows = Rows(list);
                    var row = rows.First(r => r.Cell == c);
                    var text = RowText(c, names);
                    if (row.Header)
                        return "  -- " + text + " --";
                    var selected = list.SelectedItem != null && list.SelectedItem == c.BindingContext ? " (selected)" : "";
                    return $"  [{rows.Where(r => !r.Header).ToList().IndexOf(row)}] {text}{selected}";
                case ListView l:
                    return $"List{id}: {Rows(l).Count(r => !r.Header)} rows{off}";
                case Button _:
                case ImageButton _:
                    return $"Button{id}: {Text(e)}{off}";
                case InputView i:
                    var shown = string.IsNullOrEmpty(i.Text) ? $"({i.Placeholder})" : $"\"{(i is Entry entry && entry.IsPassword ? new string('•', i.Text.Length) : i.Text)}\"";
                    return $"{e.GetType().Name}{id}: {shown}{off}";
                case Picker p:
                    return $"Picker{id}: {(p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : $"({p.Title})")} {{{string.Join("|", p.Items)}}}{off}";
                case DatePicker d:
                    return $"DatePicker{id}: {d.Date.ToString(d.Format)}{off}";
                case TimePicker t:
                    return $"TimePicker{id}: {DateTime.Today.Add(t.Time).ToString(t.Format)}{off}";
                case Switch s:
                    return $"Switch{id}: {(s.IsToggled ? "on" : "off")}{off}";
                case CheckBox b:
                    return $"CheckBox{id}: {(b.IsChecked ? "[x]" : "[ ]")}{off}";
                case ProgressBar bar:
                    return $"Progress{id}: {bar.Progress:P0}";
                case ActivityIndicator a:
                    return a.IsRunning ? "(busy…)" : null;
                case Image image:
                    return $"Image{id}: {Source(image.Source)}";
                case Label _:
                    var label = Text(e);
                    return string.IsNullOrEmpty(label) ? null : $"Label{id}: {label}";
            }
            return id != "" && e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? $"{e.GetType().Name}{id} (tap)" : null;
        }

        static string RowText(Cell cell, Dictionary<object, string> names)
        {
            if (cell is TextCell t)
                return string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s)));
            var view = (cell as ViewCell)?.View;
            return view == null ? "" : string.Join(" | ", Walk(view, true).Select(x => x is Label ? Text(x) : Line(x, names)).Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>The text an element shows, with its icon as a name and icon-font glyphs left out.</summary>
        internal static string Text(Element e)
        {
            var text = e switch
            {
                Label l => l.FormattedText?.ToString() ?? l.Text,
                Button b => b.Text,
                InputView i => i.Text,
                Picker p => p.SelectedIndex >= 0 ? p.Items[p.SelectedIndex] : null,
                MenuItem m => m.Text,
                TextCell c => c.Text,
                Page p => p.Title,
                _ => null
            };
            text = text == null ? "" : new string(text.Where(c => c < '\uE000' || c > '\uF8FF').ToArray()).Trim();
            var icon = Icon(e);
            return icon == null ? text : ("[" + icon + "] " + text).Trim();
        }

        /// <summary>An icon as a name: an Icon property (icon-font enum) or the image's file.</summary>
        static string Icon(Element e)
        {
            var values = e.GetType().GetProperties().Where(p => p.Name == "Icon" && p.GetIndexParameters().Length == 0).Select(p => p.GetValue(e)).ToList();
            var value = values.FirstOrDefault(v => v is Enum || v is string);
            if (value != null)
                return value.ToString();
            return Source(values.OfType<ImageSource>().FirstOrDefault() ?? (e as Button)?.ImageSource ?? (e as ImageButton)?.Source ?? (e as MenuItem)?.IconImageSource);
        }

        static string Source(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.ToString();
                case FontImageSource g: return g.Glyph;
                case null: return null;
                default: return source.GetType().Name;
            }
        }

        static IEnumerable<string> Texts(Element e)
        {
            yield return Text(e);
            yield return Icon(e);
            if (e is InputView i)
                yield return i.Placeholder;
            if (e is Picker p)
                yield return p.Title;
            if (e is Label l && l.FormattedText != null)
                foreach (var span in l.FormattedText.Spans)
                    yield return span.Text;
        }

        /// <summary>The element that fits, by x:Name or AutomationId, then by its text, then by a part of its text (by name
        /// only: the named one or null).</summary>
        static Element Find(string target, Func<Element, bool> fits, bool byName = false)
        {
            var chain = HeadlessPlatform.Chain();
            if (chain.Count == 0)
                throw new InvalidOperationException("No page on the screen");
            var elements = Walk(chain[chain.Count - 1], true).ToList();
            var names = Names(elements, elements);
            var all = elements.Concat(chain.SelectMany(p => p.ToolbarItems))
                .Concat(chain.OfType<MultiPage<Page>>().SelectMany(m => m.Children)).Where(fits).ToList();
            if (target == null)
                return all.FirstOrDefault() ?? throw new ArgumentException("Nothing on the screen for that");
            var named = OnTop(all.Where(e => (names.TryGetValue(e, out var n) && n == target) || e.AutomationId == target));
            return byName ? named : named
                ?? OnTop(all.Where(e => Texts(e).Any(t => Same(t, target))))
                ?? OnTop(all.Where(e => Texts(e).Any(t => t?.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0)))
                ?? throw new ArgumentException($"No element '{target}' on the screen for that");
        }

        /// <summary>The first match, unless a later one is drawn over it (an overlay, a popup in the page).</summary>
        static Element OnTop(IEnumerable<Element> matches) =>
            matches.Aggregate((Element)null, (top, e) => top == null || Covers(e, top) ? e : top);

        /// <summary>Whether e is drawn over an earlier element: inside it, or in a later branch that overlaps its own.</summary>
        static bool Covers(Element e, Element under)
        {
            var mine = Ancestry(e);
            var theirs = Ancestry(under);
            var common = mine.FirstOrDefault(theirs.Contains);
            if (common == under)
                return true;
            return common != null && common != e && mine[mine.IndexOf(common) - 1] is VisualElement a
                && theirs[theirs.IndexOf(common) - 1] is VisualElement b && a.Bounds.IntersectsWith(b.Bounds);
        }

        static List<Element> Ancestry(Element e)
        {
            var ancestry = new List<Element>();
            for (; e != null; e = e.Parent)
                ancestry.Add(e);
            return ancestry;
        }

        static bool CanTap(Element e)
        {
            if (e is MenuItem || e is Button || e is ImageButton || e is Switch || e is CheckBox || e is RadioButton || (e is Page p && p.Parent is MultiPage<Page>))
                return true;
            for (var x = e; x != null && !(x is Page); x = x.Parent)
                if ((x is View v && v.GestureRecognizers.Any(r => r is TapGestureRecognizer || Located(r) != null)) || x.Parent is ListView)
                    return true;
            return e is Label l && l.FormattedText != null && l.FormattedText.Spans.Any(s => s.GestureRecognizers.Count > 0);
        }

        static void TapElement(Element e, string target)
        {
            if ((e is VisualElement v && !v.IsEnabled) || (e is MenuItem m && !m.IsEnabled))
                throw new InvalidOperationException($"'{target}' is disabled");
            switch (e)
            {
                case MenuItem item:
                    ((IMenuItemController)item).Activate();
                    return;
                case Page page:
                    ((MultiPage<Page>)page.Parent).CurrentPage = page;
                    return;
                // Only Clicked is raised for buttons and image buttons; a device's renderer also
                // sends Pressed before it and Released after it, so handlers of those two events
                // never run here.
                case Button b:
                    b.SendClicked();
                    return;
                case ImageButton b:
                    b.SendClicked();
                    return;
                case Switch s:
                    s.IsToggled = !s.IsToggled;
                    return;
                case CheckBox c:
                    c.IsChecked = !c.IsChecked;
                    return;
                case RadioButton r:
                    r.IsChecked = true;
                    return;
            }
            var span = (e as Label)?.FormattedText?.Spans.FirstOrDefault(s => s.GestureRecognizers.Count > 0 && Same(s.Text, target))
                ?? (e as Label)?.FormattedText?.Spans.FirstOrDefault(s => s.GestureRecognizers.Count > 0);
            if (span != null && !((View)e).GestureRecognizers.Any())
            {
                foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped((View)e);
                return;
            }
            for (var x = e; x != null; x = x.Parent)
            {
                // Each tap recognizer fires on this one tap, whatever its NumberOfTapsRequired; on
                // a device, a recognizer that asks for two taps needs a double tap.
                if (x is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                {
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    return;
                }
                if (x is Cell cell && cell.Parent is ListView list)
                {
                    TapRow(list, cell);
                    return;
                }
            }
        }

        /// <summary>Sends the centre of the tapped element, in their carrier's coordinates, to the located tap recognizers of the
        /// views it lies in, as their renderer does; those are the app's own and do no detection themselves.</summary>
        static void TapLocated(Element e)
        {
            if (!(e is View tapped))
                return;
            var (x, y) = (tapped.Width / 2, tapped.Height / 2);
            for (var v = tapped; v != null; x += v.X, y += v.Y, v = v.Parent as View)
                foreach (var r in v.GestureRecognizers.Where(r => Located(r) != null).ToList())
                    ((Action<float, float>)Delegate.CreateDelegate(typeof(Action<float, float>), r, Located(r)))((float)x, (float)y);
        }

        /// <summary>A located tap recognizer's SendTapped(x, y), by its shape.</summary>
        static MethodInfo Located(IGestureRecognizer r) => r.GetType().GetMethod("SendTapped", new[] { typeof(float), typeof(float) });

        static void TapRow(ListView list, Cell cell)
        {
            if (!list.IsEnabled || !cell.IsEnabled)
                throw new InvalidOperationException("The list is disabled");
            var row = Rows(list).First(r => r.Cell == cell);
            if (list.IsGroupingEnabled)
                list.NotifyRowTapped(row.Group, row.Index, cell);
            else
                list.NotifyRowTapped(row.Index, cell);
        }
    }
}
