// The phone's screen on the Android stand-in: launches the app's MainLauncher activity, shows the
// page in front as text (tappable things numbered [1], [2], ...) and carries out the commands a
// person would give: taps, typing, list picks, pull to refresh, alert answers, back, sleep and
// resume, and the adapter's state. Program.cs drives it from standard input; tests can use it
// in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Platform = Xamarin.Forms.Platform.Android.Platform;

namespace DTCOTimer.AndroidHost
{
    public class Screen
    {
        private const int StableMs = 500;
        private const int SettleMaxMs = 6000;

        private readonly List<object> _targets = new List<object>();
        private readonly List<string> _crashes = new List<string>();
        private List<string> _lines;

        private Screen()
        {
        }

        /// <summary>The screen as last shown; numbers in it are what tap, type, pick and refresh use.</summary>
        public string LastText { get; private set; } = "";

        /// <summary>Shows the screen as it is now (and renumbers its tappable things).</summary>
        public string Text => LastText = Render();

        public bool IsClosed => Activity.IsAppClosed;

        /// <summary>Starts the app's [Activity(MainLauncher = true)] and waits for its first page.</summary>
        public static Screen Launch()
        {
            var assembly = Assembly.Load("DTCOTimer.Droid");
            var launcher = assembly.GetTypes().First(t =>
                t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity.Launch(launcher);
            var screen = new Screen();
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 10000 && !Activity.IsAppClosed
                && OnUi(() => Platform.Current?.CurrentPage) == null)
            {
                Thread.Sleep(50);
            }
            screen.Settle();
            return screen;
        }

        /// <summary>Carries out one command and returns the screen after things settled.</summary>
        public string Run(string command)
        {
            var errors = new List<string>();
            lock (_crashes)
            {
                _crashes.Clear();
            }
            command = (command ?? "").Trim();
            if (command.Length > 0 && !command.StartsWith("#"))
            {
                try
                {
                    Execute(command);
                }
                catch (UsageException ex)
                {
                    errors.Add(ex.Message);
                }
                catch (Exception ex)
                {
                    errors.Add("crash: " + ex.GetType().Name + ": " + ex.Message);
                }
            }
            Settle();
            return string.Concat(errors.Select(e => "! " + e + "\n")) + LastText;
        }

        private void Execute(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0].ToLowerInvariant();
            switch (verb)
            {
                case "show":
                    return;
                case "wait":
                    if (!double.TryParse(Arg(words, 1), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
                    {
                        throw new UsageException("wait SECONDS");
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    return;
                case "sleep":
                    Activity.MoveToBackground();
                    return;
                case "resume":
                    Activity.MoveToForeground();
                    return;
                case "back":
                    OnUi(() => Activity.Current?.OnBackPressed());
                    return;
                case "bluetooth":
                    SetBluetooth(Arg(words, 1));
                    return;
                case "device":
                    SetDevice(words);
                    return;
                case "answer":
                    string button = command.Substring(words[0].Length).Trim();
                    if (!OnUi(() => Platform.Current?.AnswerAlert(button) ?? false))
                    {
                        throw new UsageException("no open alert has the button \"" + button + "\"");
                    }
                    return;
            }
            if (verb != "tap" && verb != "type" && verb != "pick" && verb != "refresh")
            {
                throw new UsageException("unknown command: " + command);
            }
            if (OnUi(() => Platform.Current?.OpenAlert) != null)
            {
                throw new UsageException("an alert is open: answer it first");
            }
            int number = Number(words, 1);
            object target = number >= 1 && number <= _targets.Count ? _targets[number - 1] : null;
            if (target == null)
            {
                throw new UsageException("nothing numbered " + number + " on the screen");
            }
            switch (verb)
            {
                case "tap" when target is Entry:
                    throw new UsageException("type into an entry with: type N TEXT");
                case "tap" when target is ListView:
                    throw new UsageException("pick a row with: pick N INDEX");
                case "tap" when target is Button button:
                    OnUi(button.SendClicked);
                    break;
                case "tap" when target is ToolbarItem item:
                    OnUi(((IMenuItemController)item).Activate);
                    break;
                case "tap" when target is Switch toggle:
                    // The switch flips even when it is disabled, which a real tap on a disabled
                    // switch would not do.
                    OnUi(() => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case "tap" when target is View view:
                    // Every tap recognizer on the view fires, whatever its NumberOfTapsRequired,
                    // while a real single tap fires only those that need one tap.
                    OnUi(() => Taps(view).ToList().ForEach(t => t.SendTapped(view)));
                    break;
                case "type" when target is Entry entry:
                    string text = string.Join(" ", words.Skip(2));
                    OnUi(() =>
                    {
                        // The whole text is set at once and Completed is then sent. TextChanged
                        // therefore fires once rather than once per keystroke, and Completed fires
                        // without the return key being pressed.
                        entry.Text = text;
                        entry.SendCompleted();
                    });
                    break;
                case "pick" when target is ListView list:
                    int index = Number(words, 2);
                    OnUi(() =>
                    {
                        var items = list.TemplatedItems;
                        if (index < 0 || index >= items.Count)
                        {
                            throw new UsageException("the list has no row " + index);
                        }
                        list.NotifyRowTapped(index, items[index]);
                    });
                    break;
                case "refresh" when target is ListView list:
                    OnUi(() =>
                    {
                        if (!list.IsPullToRefreshEnabled || !list.IsEnabled)
                        {
                            throw new UsageException("the list cannot be pulled to refresh");
                        }
                        ((IListViewController)list).SendRefreshing();
                    });
                    break;
                default:
                    throw new UsageException("[" + number + "] is not something to " + verb);
            }
        }

        private static void SetBluetooth(string state)
        {
            if (state != "on" && state != "off")
            {
                throw new UsageException("bluetooth on|off");
            }
            var adapter = BluetoothAdapter.DefaultAdapter;
            _ = state == "on" ? adapter.Enable() : adapter.Disable();
        }

        /// <summary>device NAME on|off, device NAME card VALUE, device NAME activity VALUE.</summary>
        private static void SetDevice(string[] words)
        {
            Arg(words, 2);
            string last = words[words.Length - 1].ToLowerInvariant();
            bool onOff = last == "on" || last == "off";
            int nameEnd = onOff ? words.Length - 1 : words.Length - 2;
            string name = string.Join(" ", words.Skip(1).Take(nameEnd - 1));
            var device = BluetoothAdapter.DefaultAdapter.PairedDevices.FirstOrDefault(d =>
                string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(d.Address, name, StringComparison.OrdinalIgnoreCase));
            if (device == null)
            {
                throw new UsageException("no paired device named \"" + name + "\"");
            }
            if (onOff)
            {
                device.SetOn(last == "on");
                return;
            }
            string what = words[words.Length - 2].ToLowerInvariant();
            string value = words[words.Length - 1];
            if (what == "card")
            {
                device.StandIn.CardType = EnumValue(typeof(SLTachoCardTypeEnum), value);
            }
            else if (what == "activity")
            {
                device.StandIn.Activity = EnumValue(typeof(SLDriverActivityEnum), value);
            }
            else
            {
                throw new UsageException("device NAME card|activity VALUE, or device NAME on|off");
            }
        }

        private static int EnumValue(Type type, string value)
        {
            if (int.TryParse(value, out int number))
            {
                return number;
            }
            if (Enum.TryParse(type, value, true, out object member))
            {
                return Convert.ToInt32(member);
            }
            throw new UsageException(value + " is none of " + string.Join(", ", Enum.GetNames(type)));
        }

        private static string Arg(string[] words, int index)
        {
            if (index >= words.Length)
            {
                throw new UsageException("missing argument after \"" + string.Join(" ", words) + "\"");
            }
            return words[index];
        }

        private static int Number(string[] words, int index)
        {
            if (!int.TryParse(Arg(words, index), out int number))
            {
                throw new UsageException(words[index] + " is not a number");
            }
            return number;
        }

        private static T OnUi<T>(Func<T> func)
        {
            return UiThread.Invoke(func, 10000);
        }

        private static void OnUi(Action action)
        {
            UiThread.Invoke(() =>
            {
                action();
                return true;
            }, 10000);
        }

        /// <summary>Waits for the UI thread to be idle and the screen to stop changing.</summary>
        private void Settle()
        {
            var watch = Stopwatch.StartNew();
            string last = null;
            long stableSince = 0;
            while (true)
            {
                UiThread.WaitIdle(1000);
                string text = Text;
                if (text != last)
                {
                    last = text;
                    stableSince = watch.ElapsedMilliseconds;
                }
                else if (watch.ElapsedMilliseconds - stableSince >= StableMs)
                {
                    return;
                }
                if (watch.ElapsedMilliseconds > SettleMaxMs)
                {
                    return;
                }
                Thread.Sleep(50);
            }
        }

        private string Render()
        {
            try
            {
                return UiThread.Invoke(() =>
                {
                    _targets.Clear();
                    _lines = new List<string>();
                    RenderScreen();
                    lock (_crashes)
                    {
                        _crashes.AddRange(UiThread.TakeErrors());
                        _lines.AddRange(_crashes.Select(c => "! crash on the UI thread: " + c));
                    }
                    return string.Join("\n", _lines) + "\n";
                }, 5000);
            }
            catch (TimeoutException)
            {
                return "(app not responding)\n";
            }
        }

        private void RenderScreen()
        {
            if (Activity.IsAppClosed)
            {
                _lines.Add("(app closed)");
                return;
            }
            var platform = Platform.Current;
            var page = platform?.CurrentPage;
            if (page == null)
            {
                var activity = Activity.Current;
                _lines.Add(activity == null ? "(starting)" : "(" + activity.GetType().Name + ")");
                return;
            }
            if (Activity.IsInBackground)
            {
                _lines.Add("(in background)");
            }
            _lines.Add("== " + page.Title + " ==");
            foreach (var item in page.ToolbarItems)
            {
                Add(item, "toolbar: " + item.Text);
            }
            if (page.IsBusy)
            {
                _lines.Add("busy");
            }
            Walk(page);
            if (platform.OpenAlert is AlertArguments alert)
            {
                _lines.Add("-- alert --");
                AddText(alert.Title);
                AddText(alert.Message);
                _lines.Add("buttons: " + string.Join(" ", new[] { alert.Accept, alert.Cancel }
                    .Where(b => b != null).Select(b => "[" + b + "]")));
            }
            else if (platform.OpenAlert is ActionSheetArguments sheet)
            {
                _lines.Add("-- choose --");
                AddText(sheet.Title);
                _lines.Add("buttons: " + string.Join(" ", sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel })
                    .Where(b => b != null).Select(b => "[" + b + "]")));
            }
        }

        private void Walk(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            int first = _lines.Count;
            int tapNumber = 0;
            if (element is View tappable && Taps(tappable).Any())
            {
                _targets.Add(tappable);
                tapNumber = _targets.Count;
            }
            switch (element)
            {
                case Label label:
                    AddText(label.FormattedText?.ToString() ?? label.Text);
                    break;
                case Button button:
                    Add(button, "button: " + button.Text + (button.IsEnabled ? "" : " (disabled)"));
                    break;
                case Entry entry:
                    Add(entry, "entry: " + entry.Text + (string.IsNullOrEmpty(entry.Placeholder) ? "" : " (" + entry.Placeholder + ")"));
                    break;
                case Switch toggle:
                    Add(toggle, "switch: " + (toggle.IsToggled ? "on" : "off"));
                    break;
                case Image image:
                    _lines.Add("image: " + SourceName(image.Source));
                    break;
                case ActivityIndicator indicator when indicator.IsRunning:
                    _lines.Add("busy");
                    break;
                case WebView web:
                    _lines.Add("web: " + WebText(web.Source));
                    break;
                case ListView list:
                    RenderList(list);
                    return;
            }
            var renderer = Platform.GetRenderer(element as VisualElement);
            if (renderer?.View != null)
            {
                _lines.Add(NativeText(renderer.View));
            }
            foreach (var child in element.LogicalChildren)
            {
                Walk(child);
            }
            if (tapNumber > 0)
            {
                string mark = "[" + tapNumber + "] ";
                if (_lines.Count > first)
                {
                    _lines[first] = mark + _lines[first];
                }
                else
                {
                    _lines.Add(mark + "(tap area)");
                }
            }
        }

        private void RenderList(ListView list)
        {
            var items = list.TemplatedItems;
            Add(list, "list: " + items.Count + " items" + (list.IsRefreshing ? " (refreshing)" : ""));
            for (int i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                string text = cell is TextCell textCell ? textCell.Text + " " + textCell.Detail
                    : cell is ViewCell viewCell ? Summary(viewCell.View) : cell.GetType().Name;
                _lines.Add("    " + i + ": " + text.Trim());
            }
        }

        /// <summary>The visible texts, images and switches of a list row, in order.</summary>
        private static string Summary(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                return "";
            }
            string own = element is Label label ? label.FormattedText?.ToString() ?? label.Text
                : element is Image image ? "image: " + SourceName(image.Source)
                : element is Switch toggle ? "switch: " + (toggle.IsToggled ? "on" : "off")
                : "";
            var parts = new[] { own }.Concat(element.LogicalChildren.Select(Summary));
            return string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        private void Add(object target, string text)
        {
            _targets.Add(target);
            _lines.Add("[" + _targets.Count + "] " + text);
        }

        private void AddText(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                _lines.Add(text);
            }
        }

        private static IEnumerable<TapGestureRecognizer> Taps(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>();
        }

        private static string SourceName(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return "(none)";
                case FileImageSource file:
                    return file.File;
                case UriImageSource uri:
                    return uri.Uri?.ToString();
                default:
                    return "(" + source.GetType().Name + ")";
            }
        }

        /// <summary>The ring's values, read from the countdown view the renderer made.</summary>
        private static string NativeText(Android.Views.View view)
        {
            object Field(string name) => view.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(view);
            var percent = Field("_percentComplete");
            if (percent == null)
            {
                return "view: " + view.GetType().Name;
            }
            return string.Format(CultureInfo.InvariantCulture,
                "ring: {0} {1:0}% circle {2} inside {3}", Field("_seconds"), percent, Field("_circleColor"), Field("_insideColor"));
        }

        private static string WebText(WebViewSource source)
        {
            const string assetPrefix = "file:///android_asset/";
            if (source is HtmlWebViewSource html)
            {
                return StripHtml(html.Html);
            }
            if (!(source is UrlWebViewSource url) || url.Url == null)
            {
                return "(empty)";
            }
            if (!url.Url.StartsWith(assetPrefix, StringComparison.Ordinal))
            {
                return url.Url;
            }
            string path = Path.Combine(AppContext.BaseDirectory, "Assets", url.Url.Substring(assetPrefix.Length));
            return File.Exists(path) ? StripHtml(File.ReadAllText(path)) : "(page not found: " + url.Url + ")";
        }

        private static string StripHtml(string html)
        {
            string text = Regex.Replace(html ?? "", @"<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|/p|/h\d|/li|/div|/tr)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            var lines = text.Split('\n').Select(l => Regex.Replace(l, @"\s+", " ").Trim()).Where(l => l.Length > 0);
            return string.Join("\n", lines);
        }
    }

    /// <summary>A command the screen cannot carry out as given.</summary>
    public class UsageException : Exception
    {
        public UsageException(string message) : base(message)
        {
        }
    }
}
