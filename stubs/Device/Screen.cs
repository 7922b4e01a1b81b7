// Stand-in for an Android phone's screen: shows the app's pages and dialogs as text lines and carries out touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Phone
{
    /// <summary>A command the phone cannot carry out (no such element, nothing to answer, ...).</summary>
    sealed class Refused : Exception
    {
        public Refused(string message) : base(message)
        {
        }
    }

    sealed class Screen
    {
        /// <summary>One printed line; numbered ones are elements the commands can use.</summary>
        sealed class Item
        {
            public int Number;
            public string Indent, Kind, Text, Extra;
            public Element Element;
            public Cell Cell;
            public Action Tap;

            public override string ToString() => Number == 0 ? Indent + Text : $"{Indent}[{Number}] {Kind}: {Text}{Extra}";
        }

        /// <summary>An open dialog: its text and how each answer is given.</summary>
        sealed class Dialog
        {
            public string Text;
            public Element Picker;
            public Action Ok, Cancel;
            public Action<string> Answer, Choose;
        }

        /// <summary>The texts and image names inside a tile or row.</summary>
        sealed class Fold
        {
            public readonly List<string> Texts = new List<string>(), Images = new List<string>();

            public override string ToString() => string.Join(" | ", Texts.Count > 0 ? Texts : Images);
        }

        readonly Application app;
        readonly List<Dialog> dialogs = new List<Dialog>();
        readonly HashSet<VisualElement> hooked = new HashSet<VisualElement>();
        List<Page> shown = new List<Page>();
        List<Item> items = new List<Item>();
        string printed;
        // The text last put on the clipboard, shown until the next command.
        string copied;

        public Screen(Application app)
        {
            this.app = app;
            var clipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService);
            clipboard.PrimaryClipChanged += (s, e) => copied = clipboard.PrimaryClip.GetItemAt(0).Text;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) => Open(new Dialog
            {
                Text = $"alert: {Join(a.Title, a.Message)}  " + (a.Accept != null ? $"[ok: {a.Accept}] [cancel: {a.Cancel}]" : $"[ok: {a.Cancel}]"),
                Ok = () => a.SetResult(a.Accept != null),
                Cancel = () => a.SetResult(false),
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
            {
                var choices = a.Buttons.Append(a.Destruction).Where(b => b != null).ToList();
                Open(new Dialog
                {
                    Text = $"choose: {Join(a.Title)}  " + string.Join(" ", choices.Select(b => "{" + b + "}")) + (a.Cancel != null ? $" [cancel: {a.Cancel}]" : ""),
                    Choose = text => a.SetResult(Pick(choices.Append(a.Cancel).Where(b => b != null), text)),
                    Cancel = () => a.SetResult(a.Cancel),
                });
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) => Open(new Dialog
            {
                Text = $"prompt: {Join(a.Title, a.Message)}  text: \"{a.InitialValue}\"  [ok: {a.Accept}] [cancel: {a.Cancel}]",
                Answer = text => a.SetResult(a.MaxLength >= 0 && text.Length > a.MaxLength ? text.Substring(0, a.MaxLength) : text),
                Ok = () => a.SetResult(a.InitialValue ?? ""),
                Cancel = () => a.SetResult(null),
            }));
        }

        void Open(Dialog dialog) => dialogs.Add(dialog);

        static string Join(params string[] texts) => string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));

        static string OnOff(bool on) => on ? "on" : "off";

        static string Pick(IEnumerable<string> choices, string text) =>
            choices.FirstOrDefault(c => c == text) ?? choices.FirstOrDefault(c => c.Contains(text, StringComparison.OrdinalIgnoreCase))
            ?? throw new Refused($"no choice \"{text}\"");

        /// <summary>The pages on screen, outermost first: the top modal (else MainPage) and the pages it shows.</summary>
        List<Page> Chain()
        {
            var chain = new List<Page>();
            for (var page = app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage; page != null;)
            {
                chain.Add(page);
                // A FlyoutPage is followed only into its Detail, so the flyout pane's contents are
                // never listed or tappable here. On Android the flyout can be opened by swiping or
                // with the menu button.
                page = page is NavigationPage n ? n.CurrentPage : page is FlyoutPage f ? f.Detail : page is TabbedPage t ? t.CurrentPage : null;
            }
            return chain;
        }

        /// <summary>Pages that have a native view on Android: every page in the stacks.</summary>
        static void EnablePlatform(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            if (page is NavigationPage n)
                foreach (var p in n.Navigation.NavigationStack)
                    EnablePlatform(p);
            if (page is FlyoutPage f)
            {
                EnablePlatform(f.Flyout);
                EnablePlatform(f.Detail);
            }
            if (page is TabbedPage t)
                foreach (var p in t.Children)
                    EnablePlatform(p);
        }

        /// <summary>Sends OnDisappearing/OnAppearing to pages that left or came on screen, as Android's renderer does; true if any.</summary>
        public bool SyncLifecycle()
        {
            EnablePlatform(app.MainPage);
            foreach (var modal in app.NavigationProxy.ModalStack)
                EnablePlatform(modal);
            var chain = Chain();
            var old = shown;
            shown = chain;
            var changed = false;
            foreach (var page in Enumerable.Reverse(old).Where(p => !chain.Contains(p)))
            {
                page.SendDisappearing();
                changed = true;
            }
            foreach (var page in chain.Where(p => !old.Contains(p)))
            {
                page.SendAppearing();
                changed = true;
            }
            return changed;
        }

        /// <summary>
        /// Runs the app until it has been quiet for 300 ms (timers and awaits get their turn); while a
        /// loading indicator shows and no dialog waits for an answer, it keeps waiting, up to a minute.
        /// </summary>
        public void Settle()
        {
            var total = System.Diagnostics.Stopwatch.StartNew();
            var quiet = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                var ran = MainLoop.RunUntilIdle();
                ran |= SyncLifecycle();
                if (ran)
                    quiet.Restart();
                if (quiet.ElapsedMilliseconds >= 300 && (UserDialogs.LoadingText == null || dialogs.Count > 0 || total.Elapsed.TotalSeconds > 60))
                    return;
                MainLoop.WaitForWork(TimeSpan.FromMilliseconds(20));
            }
        }

        public void Print(bool onlyIfChanged = false)
        {
            var text = Render();
            if (onlyIfChanged && text == printed)
                return;
            printed = text;
            Console.Out.Write(text);
            Console.Out.Flush();
        }

        string Render()
        {
            items = new List<Item>();
            var chain = Chain();
            var top = chain.LastOrDefault();
            Line("", $"==== {top?.Title} ====");
            foreach (var tool in chain.SelectMany(p => p.ToolbarItems))
            {
                var text = tool.Text ?? (tool.IconImageSource as FileImageSource)?.File;
                Add("", "toolbar", text, tool, () => ((IMenuItemController)tool).Activate(), null);
            }
            if (top is ContentPage content && content.Content != null)
                Walk(content.Content, "", null, null, null);
            if (copied != null)
                Line("", "** clipboard: " + copied);
            if (UserDialogs.LoadingText != null)
                Line("", "** loading: " + UserDialogs.LoadingText);
            foreach (var dialog in dialogs)
            {
                if (dialog.Picker != null)
                    Add("** ", "dialog", dialog.Text, dialog.Picker, null, null);
                else
                    Line("", "** " + dialog.Text);
            }
            var sb = new StringBuilder();
            foreach (var item in items)
                sb.Append(item).Append('\n');
            return sb.ToString();
        }

        void Line(string indent, string text) => items.Add(new Item { Indent = indent, Text = text });

        static bool Enabled(Element e) => e is VisualElement v ? v.IsEnabled : e is MenuItem m ? m.IsEnabled : !(e is Cell c) || c.IsEnabled;

        /// <summary>A numbered element; a disabled one says so and ignores taps.</summary>
        Item Add(string indent, string kind, string text, Element element, Action tap, Cell cell)
        {
            if (!Enabled(element))
            {
                kind += " (disabled)";
                tap = null;
            }
            var item = new Item { Number = items.Count(i => i.Number > 0) + 1, Indent = indent, Kind = kind, Text = text, Element = element, Tap = tap, Cell = cell };
            items.Add(item);
            return item;
        }

        /// <summary>Lists a view and what it holds. tap is the nearest enclosing touch handler, cell the enclosing row.</summary>
        void Walk(Element e, string indent, Action tap, Cell cell, Fold fold)
        {
            if (e is DatePicker || e is TimePicker || e is Picker)
                Hook((VisualElement)e);
            if (e is VisualElement visual && !visual.IsVisible)
                return;
            var view = e as View;
            // Only the first TapGestureRecognizer counts, and SendTapped fires it on one "tap"
            // whatever its NumberOfTapsRequired. On Android, Xamarin.Forms fires a recognizer that
            // asks for two taps only after a double tap.
            var recognizer = view?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (recognizer != null && !(view is Button))
            {
                Action own = () => recognizer.SendTapped(view);
                var inner = new Fold();
                var tile = Add(indent, "tile", null, view, own, cell);
                Show(view, indent + "  ", own, cell, inner);
                tile.Text = inner.ToString();
            }
            else
                Show(e, indent, tap, cell, fold);
        }

        void Show(Element e, string indent, Action tap, Cell cell, Fold fold)
        {
            switch (e)
            {
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (string.IsNullOrEmpty(text))
                        return;
                    if (fold != null)
                        fold.Texts.Add(text);
                    else
                        Add(indent, "label", text, label, tap, cell);
                    return;
                case Image image:
                    if (fold != null && image.Source is FileImageSource file)
                        fold.Images.Add(file.File);
                    return;
                case Button button:
                    Add(indent, "button", button.Text ?? (button.ImageSource as FileImageSource)?.File, button, () => ((IButtonController)button).SendClicked(), cell);
                    return;
                case InputView input:
                    var shownText = string.IsNullOrEmpty(input.Text) ? $"({input.Placeholder})" : input.Text;
                    Add(indent, "entry", shownText, input, null, cell);
                    return;
                case Switch toggle:
                    Add(indent, "switch", OnOff(toggle.IsToggled), toggle, () => toggle.IsToggled = !toggle.IsToggled, cell);
                    return;
                case CheckBox box:
                    Add(indent, "checkbox", OnOff(box.IsChecked), box, () => box.IsChecked = !box.IsChecked, cell);
                    return;
                case Picker picker:
                    Add(indent, "picker", Join(picker.Title, picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "-"), picker, () => picker.Focus(), cell);
                    return;
                case DatePicker date:
                    Add(indent, "date", date.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture), date, () => date.Focus(), cell);
                    return;
                case TimePicker time:
                    Add(indent, "time", time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture), time, () => time.Focus(), cell);
                    return;
                case WebView web:
                    // The page's text without its head and tags, as the web view would show it.
                    var html = (web.Source as HtmlWebViewSource)?.Html ?? (web.Source as UrlWebViewSource)?.Url ?? "";
                    html = System.Text.RegularExpressions.Regex.Replace(html, "<head.*?</head>|<[^>]+>", " ", System.Text.RegularExpressions.RegexOptions.Singleline);
                    Add(indent, "web", string.Join(" ", html.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)), web, null, cell);
                    return;
                case ListView list:
                    WalkList(list, indent);
                    return;
                case TableView table:
                    WalkTable(table, indent);
                    return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren)
                Walk(child, indent, tap, cell, fold);
        }

        void WalkList(ListView list, string indent)
        {
            var controller = (IListViewController)list;
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (controller.HeaderElement != null)
                Walk(controller.HeaderElement, indent, null, null, null);
            if (list.IsGroupingEnabled)
            {
                for (var g = 0; g < rows.Count; g++)
                {
                    var group = rows.GetGroup(g);
                    Line(indent, "# " + (group.HeaderContent != null ? CellText(group.HeaderContent) : group.Name));
                    for (var i = 0; i < group.Count; i++)
                    {
                        int gi = g, ii = i;
                        var cell = group[i];
                        Row(cell, indent + "  ", "row", () => controller.NotifyRowTapped(gi, ii, cell));
                    }
                }
            }
            else
            {
                for (var i = 0; i < rows.Count; i++)
                {
                    int ii = i;
                    var cell = rows[i];
                    Row(cell, indent, "row", () => controller.NotifyRowTapped(ii, cell));
                }
            }
            if (controller.FooterElement != null)
                Walk(controller.FooterElement, indent, null, null, null);
        }

        void WalkTable(TableView table, string indent)
        {
            var model = ((ITableViewController)table).Model;
            var s = 0;
            foreach (TableSection section in table.Root)
            {
                if (!string.IsNullOrEmpty(section.Title))
                    Line(indent, "# " + section.Title);
                int si = s++, r = 0;
                foreach (var cell in section)
                {
                    int ri = r++;
                    Row(cell, indent + "  ", "cell", () => model.RowSelected(si, ri));
                }
            }
        }

        static string CellText(Cell cell)
        {
            if (cell is TextCell text)
                return Join(text.Text, text.Detail);
            var texts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement v && !v.IsVisible)
                    return;
                if (e is Label l && !string.IsNullOrEmpty(l.Text))
                    texts.Add(l.Text);
                foreach (var child in ((IElementController)e).LogicalChildren)
                    Collect(child);
            }
            if (cell is ViewCell view && view.View != null)
                Collect(view.View);
            return string.Join(" | ", texts);
        }

        void Row(Cell cell, string indent, string kind, Action tap)
        {
            Item item;
            switch (cell)
            {
                case SwitchCell toggle:
                    item = Add(indent, "switch", $"{toggle.Text}: {OnOff(toggle.On)}", cell, () => toggle.On = !toggle.On, cell);
                    break;
                case EntryCell entry:
                    item = Add(indent, "entry", Join(entry.Label, string.IsNullOrEmpty(entry.Text) ? $"({entry.Placeholder})" : entry.Text), cell, null, cell);
                    break;
                case ViewCell view:
                    item = Add(indent, kind, null, cell, tap, cell);
                    var fold = new Fold();
                    if (view.View != null)
                        Walk(view.View, indent + "  ", item.Tap, cell, fold);
                    item.Text = fold.ToString();
                    break;
                default:
                    item = Add(indent, kind, CellText(cell), cell, tap, cell);
                    break;
            }
            if (cell.HasContextActions)
                item.Extra = "  (ctx: " + string.Join(", ", cell.ContextActions.Select(m => m.Text)) + ")";
        }

        /// <summary>Focusing a picker opens its dialog, as the Android renderer does (also for hidden pickers).</summary>
        void Hook(VisualElement picker)
        {
            if (!hooked.Add(picker))
                return;
            picker.FocusChangeRequested += (sender, args) =>
            {
                if (!args.Focus)
                    return;
                args.Result = true;
                Dialog dialog = null;
                switch (picker)
                {
                    case DatePicker date:
                        dialog = new Dialog { Text = "date " + date.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) + "  (answer dd.MM.yyyy)", Answer = value => SetDate(date, value) };
                        break;
                    case TimePicker time:
                        dialog = new Dialog { Text = "time " + time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture) + "  (answer HH:mm)", Answer = value => SetTime(time, value) };
                        break;
                    case Picker list:
                        dialog = new Dialog { Text = $"{list.Title}: " + string.Join(" ", list.Items.Select(i => "{" + i + "}")), Choose = value => list.SelectedIndex = list.Items.IndexOf(Pick(list.Items, value)) };
                        break;
                }
                dialog.Picker = picker;
                // OK on a time sets the hour and minute shown, as Android's dialog does (an unchanged
                // time raises nothing); OK on the others and Cancel just close the dialog.
                dialog.Ok = picker is TimePicker shown ? () => shown.Time = new TimeSpan(shown.Time.Hours, shown.Time.Minutes, 0) : () => { };
                dialog.Cancel = () => { };
                Open(dialog);
            };
        }

        static void SetDate(DatePicker picker, string value)
        {
            if (!DateTime.TryParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new Refused($"\"{value}\" is no date dd.MM.yyyy");
            picker.Date = date;
        }

        static void SetTime(TimePicker picker, string value)
        {
            if (!TimeSpan.TryParseExact(value, @"h\:mm", CultureInfo.InvariantCulture, out var time) || time.TotalHours >= 24)
                throw new Refused($"\"{value}\" is no time HH:mm");
            picker.Time = time;
        }

        /// <summary>Element N, or (byText) the first tappable one showing TEXT: a whole part of its text first, else containing it.</summary>
        Item Find(string what, bool byText)
        {
            var numbered = items.Where(i => i.Number > 0).ToList();
            if (int.TryParse(what, out var n) && n >= 1 && n <= numbered.Count)
                return numbered[n - 1];
            if (byText)
            {
                var tappable = numbered.Where(i => i.Tap != null && i.Text != null).ToList();
                return tappable.FirstOrDefault(i => i.Text.Split(" | ").Any(part => string.Equals(part, what, StringComparison.OrdinalIgnoreCase)))
                    ?? tappable.FirstOrDefault(i => i.Text.Contains(what, StringComparison.OrdinalIgnoreCase))
                    ?? throw new Refused($"nothing to tap shows \"{what}\"");
            }
            throw new Refused($"no element {what}");
        }

        static (string, string) Split(string rest)
        {
            var at = rest.IndexOf(' ');
            return at < 0 ? (rest, "") : (rest.Substring(0, at), rest.Substring(at + 1));
        }

        Dialog TopDialog() => dialogs.LastOrDefault() ?? throw new Refused("no dialog is open");

        /// <summary>Answers a dialog; it closes unless the answer was refused.</summary>
        void Answer(Dialog dialog, Action answer)
        {
            if (answer == null)
                throw new Refused("this dialog has no such answer");
            answer();
            dialogs.Remove(dialog);
        }

        /// <summary>An open dialog takes every touch; a picker's own dialog takes its date or time.</summary>
        void NoDialog(bool pickerDialogAllowed = false)
        {
            if (dialogs.Count > 0 && !(pickerDialogAllowed && dialogs.Last().Picker != null))
                throw new Refused("a dialog is open: ok, cancel, choose TEXT or answer TEXT");
        }

        /// <summary>Carries out one command line; false when the phone should stop.</summary>
        public bool Run(string line)
        {
            var (command, rest) = Split(line.Trim());
            var top = dialogs.LastOrDefault();
            copied = null;
            switch (command)
            {
                case "":
                    return true;
                case "quit":
                    return false;
                case "tap":
                {
                    NoDialog();
                    var item = Find(rest, true);
                    (item.Tap ?? throw new Refused($"[{item.Number}] does nothing when tapped"))();
                    return true;
                }
                case "type":
                {
                    NoDialog();
                    var (n, text) = Split(rest);
                    var item = Find(n, false);
                    if (!Enabled(item.Element))
                        throw new Refused($"[{item.Number}] is disabled");
                    if (item.Element is InputView input)
                    {
                        // The whole text is set at once, so TextChanged is raised a single time
                        // rather than once per keystroke as with a real keyboard. Completed, or
                        // the search for a SearchBar, is then raised right away, whereas on
                        // Android an Entry raises Completed only when the keyboard's action key is
                        // pressed.
                        input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                        if (input is Entry entry)
                            entry.SendCompleted();
                        else if (input is Editor editor)
                            editor.SendCompleted();
                        else if (input is SearchBar search)
                            search.OnSearchButtonPressed();
                    }
                    else if (item.Element is EntryCell cell)
                    {
                        cell.Text = text;
                        cell.SendCompleted();
                    }
                    else
                        throw new Refused($"[{item.Number}] takes no text");
                    return true;
                }
                case "ctx":
                {
                    NoDialog();
                    var (n, action) = Split(rest);
                    var cell = Find(n, false).Cell;
                    if (cell == null || !cell.HasContextActions)
                        throw new Refused($"[{n}] has no context actions");
                    var menu = cell.ContextActions.FirstOrDefault(m => m.Text == action)
                        ?? cell.ContextActions.FirstOrDefault(m => m.Text != null && m.Text.Contains(action, StringComparison.OrdinalIgnoreCase))
                        ?? throw new Refused($"no context action \"{action}\"");
                    ((IMenuItemController)menu).Activate();
                    return true;
                }
                case "date":
                case "time":
                {
                    NoDialog(true);
                    var (n, value) = Split(rest);
                    var item = Find(n, false);
                    if (command == "date" && item.Element is DatePicker date)
                        SetDate(date, value);
                    else if (command == "time" && item.Element is TimePicker time)
                        SetTime(time, value);
                    else
                        throw new Refused($"[{item.Number}] is no {command} picker");
                    dialogs.RemoveAll(d => d.Picker == item.Element);
                    return true;
                }
                case "ok":
                    Answer(TopDialog(), TopDialog().Ok);
                    return true;
                case "cancel":
                    Answer(TopDialog(), TopDialog().Cancel);
                    return true;
                case "choose":
                    top = TopDialog();
                    Answer(top, top.Choose == null ? null : () => top.Choose(rest));
                    return true;
                case "answer":
                    top = TopDialog();
                    Answer(top, top.Answer == null ? null : () => top.Answer(rest));
                    return true;
                case "back":
                    return Back();
                default:
                    throw new Refused($"unknown command \"{command}\" (tap, type, ctx, date, time, back, ok, cancel, choose, answer, quit)");
            }
        }

        /// <summary>The back key: closes a dialog, else the page handles it or pops; at the root the app closes (false).</summary>
        bool Back()
        {
            if (dialogs.Count > 0)
            {
                Answer(dialogs.Last(), dialogs.Last().Cancel);
                return true;
            }
            if (UserDialogs.LoadingText != null)
                return true;
            var modal = app.NavigationProxy.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    app.MainPage.Navigation.PopModalAsync();
                return true;
            }
            if (app.MainPage.SendBackButtonPressed())
                return true;
            app.SendSleep();
            Console.Out.WriteLine("(the app closed)");
            return false;
        }
    }
}
