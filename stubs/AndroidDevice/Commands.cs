// Stands in for an Android phone: what its user does. Taps (buttons, tap gestures, toolbar items, list
// rows, tabs, calendar dates), long presses, typing a key at a time, pickers, switches, a finger
// stroke on a signature pad, answers to dialogs, files for the file picker, Back and Home, FCM pushes
// and the notification tray, and the network switch; and the dialogs, loading dialog, toasts and tray
// shown over the page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.StandIn;
using Firebase.Messaging;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidDevice
{
    public sealed partial class Device
    {
        public const string Help =
            "commands: tap <n|text> | tap <calendar n> <yyyy-MM-dd|next|previous> | hold <n|text> | type <n|name> <text> | pick <n|name> <item>\n" +
            "  date <n|name> <yyyy-MM-dd> | time <n|name> <HH:mm> | toggle <n|name> | sign <n> <x,y x,y ...>\n" +
            "  answer <button or item> | file <path> | back | push <json> | notifications | open <n>\n" +
            "  sleep | resume | offline | online | wait [ms] | screen | help | quit";

        TaskCompletionSource<string> pendingFile;
        string pendingFileRequest;
        int urisSeen, launchesSeen, clipsSeen;

        /// <summary>The pickers of Xamarin.Essentials ask the user: the screen shows the request until
        /// "file &lt;path&gt;" or "back".</summary>
        void HookPickers()
        {
            Func<string, Task<string>> ask = request =>
            {
                var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                pendingFile?.TrySetResult(null);
                pendingFile = answer;
                pendingFileRequest = request;
                return answer.Task;
            };
            Xamarin.Essentials.MediaPicker.Answer = ask;
            Xamarin.Essentials.FilePicker.Answer = ask;
            urisSeen = AndroidSystem.OpenedUris.Count;
            launchesSeen = Xamarin.Essentials.Launcher.Opened.Count;
            clipsSeen = Xamarin.Essentials.Clipboard.Texts.Count;
        }

        /// <summary>The screen now: the page (or popup), then what shows over it.</summary>
        ScreenView Render(bool final = false)
        {
            var view = ScreenBuilder.Build(Crashed);
            var text = new StringBuilder();
            foreach (var crash in NewCrashes(final))
                text.Append("!! the app crashed: ").Append(crash.GetType().Name).Append(": ").AppendLine(crash.Message)
                    .AppendLine("   " + string.Join("\n   ", (crash.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(4)));
            text.Append(view.Text);
            var targets = view.Targets.ToList();

            if (Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.UserDialogsImpl dialogs)
            {
                foreach (var hud in dialogs.Hud)
                    text.AppendLine("(loading" + (string.IsNullOrWhiteSpace(hud.Title) ? "" : ": " + hud.Title) + ")");
                if (dialogs.CurrentToast != null)
                    text.AppendLine("(toast: " + dialogs.CurrentToast + ")");
            }
            foreach (var dialog in AndroidSystem.OpenDialogs)
                Dialog(text, dialog);
            if (pendingFile != null && !pendingFile.Task.IsCompleted)
                text.AppendLine("-- file picker: " + pendingFileRequest + " --  (file <path>, or back to cancel)");

            var uris = AndroidSystem.OpenedUris;
            foreach (var uri in uris.Skip(urisSeen))
                text.AppendLine("(opened in another app: " + uri + ")");
            var launched = Xamarin.Essentials.Launcher.Opened;
            foreach (var uri in launched.Skip(launchesSeen))
                text.AppendLine("(opened in another app: " + uri + ")");
            var clips = Xamarin.Essentials.Clipboard.Texts;
            foreach (var clip in clips.Skip(clipsSeen))
                text.AppendLine("(copied: " + clip + ")");
            if (!AndroidSystem.IsOnline)
                text.AppendLine("(offline)");
            if (final)
            {
                urisSeen = uris.Count;
                launchesSeen = launched.Count;
                clipsSeen = clips.Count;
            }
            int tray = AndroidSystem.Tray.Count;
            if (tray > 0)
                text.AppendLine("(" + tray + " notification" + (tray == 1 ? "" : "s") + " in the tray)");
            return new ScreenView { Text = text.ToString(), Targets = targets };
        }

        static void Dialog(StringBuilder text, Dialog dialog)
        {
            switch (dialog)
            {
                case DatePickerDialog date:
                    text.AppendLine("-- date dialog: " + date.DatePicker.DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " --  (date <yyyy-MM-dd>, answer OK | Cancel)");
                    break;
                case TimePickerDialog time:
                    text.AppendLine("-- time dialog: " + time.HourOfDay.ToString("00") + ":" + time.Minute.ToString("00") + " --  (time <HH:mm>, answer OK | Cancel)");
                    break;
                case AlertDialog alert:
                    text.AppendLine("-- dialog" + (string.IsNullOrWhiteSpace(alert.Title) ? "" : ": " + alert.Title) + " --");
                    if (!string.IsNullOrWhiteSpace(alert.Message))
                        text.AppendLine(alert.Message.Trim());
                    if (alert.Items.Length > 0)
                        text.AppendLine("items: " + string.Join(" | ", alert.Items));
                    var buttons = DialogButtons(alert).Select(b => b.text).ToList();
                    if (buttons.Count > 0)
                        text.AppendLine("answer: " + string.Join(" | ", buttons));
                    break;
                default:
                    text.AppendLine("-- dialog --");
                    break;
            }
        }

        static IEnumerable<(DialogButtonType which, string text)> DialogButtons(AlertDialog alert)
        {
            foreach (var which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
            {
                var text = alert.GetButtonText(which);
                if (text != null)
                    yield return (which, text);
            }
        }

        // ---- commands ----

        string Execute(string line)
        {
            line = line.Trim();
            var (verb, rest) = Split(line);
            Func<bool> until = null;
            try
            {
                switch (verb.ToLowerInvariant())
                {
                    case "": case "screen": case "look": break;
                    case "help": notes.Add(Help); break;
                    case "wait":
                        if (int.TryParse(rest, out var ms))
                            Wait(TimeSpan.FromMilliseconds(ms));
                        break;
                    case "tap": TapCommand(rest); break;
                    case "hold": HoldCommand(rest); break;
                    case "type": TypeCommand(rest); break;
                    case "pick": PickCommand(rest); break;
                    case "date": DateCommand(rest); break;
                    case "time": TimeCommand(rest); break;
                    case "toggle": ToggleCommand(rest); break;
                    case "sign": SignCommand(rest); break;
                    case "answer": Answer(rest, true); break;
                    case "file": FileCommand(rest); break;
                    case "back": Back(); break;
                    case "push": until = Push(rest); break;
                    case "notifications": Notifications(); break;
                    case "open": Open(rest); break;
                    case "sleep": AndroidSystem.PressHome(); break;
                    case "resume": AndroidSystem.LaunchApp(); break;
                    case "offline": AndroidSystem.IsOnline = false; break;
                    case "online": AndroidSystem.IsOnline = true; break;
                    case "quit": case "exit":
                        KillApp();
                        stopped = true;
                        return "(the app was closed)\n";
                    default: throw new DeviceCommandException("unknown command \"" + verb + "\"\n" + Help);
                }
            }
            catch (DeviceCommandException e)
            {
                if (options.ThrowOnCommandError)
                    throw new DeviceCommandException(e.Message + "\n(command: " + line + ")\n" + (current?.Text ?? ""));
                notes.Add("?? " + e.Message);
            }
            catch (Exception e)
            {
                // Thrown by the app's own code run for the user's action: the app crashed.
                Crashed(e);
            }
            return Settle(until);
        }

        static (string first, string rest) Split(string text)
        {
            text = (text ?? "").Trim();
            if (text.StartsWith("\""))
            {
                int end = text.IndexOf('"', 1);
                if (end > 0)
                    return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            int space = text.IndexOfAny(new[] { ' ', '\t' });
            return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
        }

        void Wait(TimeSpan span)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (clock.Elapsed < span)
            {
                Pump();
                Thread.Sleep(5);
            }
        }

        IReadOnlyList<Target> Targets => current?.Targets ?? new List<Target>();

        /// <summary>A handle number, or a name: the shown text, then placeholder, title, the label before
        /// it, x:Name or AutomationId; exact first, then the start, then anywhere in it.</summary>
        Target Find(string handle, Func<Target, bool> kind = null)
        {
            var candidates = Targets.Where(t => kind == null || kind(t)).ToList();
            if (int.TryParse(handle, out var number))
            {
                var numbered = Targets.FirstOrDefault(t => t.Number == number) ?? throw new DeviceCommandException("no handle [" + number + "] on the screen");
                if (kind != null && !kind(numbered))
                    throw new DeviceCommandException("[" + number + "] is a " + numbered.Kind + ": the command does not apply to it");
                return numbered;
            }
            var match = Match(candidates, handle, t => new[] { t.Text }) ?? Match(candidates, handle, t => t.Names);
            return match ?? throw new DeviceCommandException("nothing called \"" + handle + "\" on the screen");
        }

        static Target Match(List<Target> targets, string name, Func<Target, IEnumerable<string>> names)
        {
            bool Test(Target t, Func<string, bool> test) => names(t).Any(n => !string.IsNullOrWhiteSpace(n) && test(Clean(n)));
            var wanted = Clean(name);
            return targets.FirstOrDefault(t => Test(t, n => string.Equals(n, wanted, StringComparison.OrdinalIgnoreCase)))
                ?? targets.FirstOrDefault(t => Test(t, n => n.StartsWith(wanted, StringComparison.OrdinalIgnoreCase)))
                ?? targets.FirstOrDefault(t => Test(t, n => n.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        static string Clean(string text) => (text ?? "").Trim().TrimEnd('.', ':', '*').Trim();

        static void Enabled(Target target)
        {
            if (!target.IsEnabled)
                throw new DeviceCommandException("[" + target.Number + "] " + target.Kind + " \"" + target.Text + "\" is disabled");
        }

        void NoDialogOpen()
        {
            if (AndroidSystem.TopDialog != null)
                throw new DeviceCommandException("a dialog is open: answer it (answer <button>) or back");
            if (pendingFile != null && !pendingFile.Task.IsCompleted)
                throw new DeviceCommandException("the file picker is open: file <path>, or back");
        }

        void TapCommand(string rest)
        {
            if (AndroidSystem.TopDialog is AlertDialog && !int.TryParse(Split(rest).first, out _) && Answer(rest, false))
                return;
            NoDialogOpen();
            if (DateTime.TryParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var onlyDate))
            {
                var calendar = Targets.FirstOrDefault(t => t.Element is RadCalendar) ?? throw new DeviceCommandException("no calendar on the screen");
                TapDate(calendar, onlyDate);
                return;
            }
            var popup = ScreenBuilder.TopPopup;
            if (popup != null && rest.Trim().Equals("outside", StringComparison.OrdinalIgnoreCase))
            {
                popup.SendBackgroundClick();
                return;
            }
            var (first, argument) = Split(rest);
            Target target;
            if (int.TryParse(first, out var number) && argument.Length > 0 && Targets.FirstOrDefault(t => t.Number == number)?.Element is RadCalendar)
            {
                target = Find(first);
                if (argument.Equals("next", StringComparison.OrdinalIgnoreCase))
                    ((RadCalendar)target.Element).MoveToNextMonth();
                else if (argument.StartsWith("prev", StringComparison.OrdinalIgnoreCase))
                    ((RadCalendar)target.Element).MoveToPreviousMonth();
                else if (DateTime.TryParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    TapDate(target, date);
                else
                    throw new DeviceCommandException("a calendar takes <yyyy-MM-dd>, next or previous");
                return;
            }
            target = Find(rest.Trim().Trim('"'));
            Tap(target);
        }

        void TapDate(Target calendar, DateTime date)
        {
            Enabled(calendar);
            var day = ((RadCalendar)calendar.Element).VisibleDays.FirstOrDefault(d => d.Date == date.Date);
            if (day != null && !day.IsEnabled)
                throw new DeviceCommandException(date.ToString("yyyy-MM-dd") + " cannot be tapped on this calendar");
            ((RadCalendar)calendar.Element).TapDate(date);
        }

        void Tap(Target target)
        {
            Enabled(target);
            switch (target.Kind)
            {
                case "tab":
                    target.Tabs.CurrentPage = (Page)target.Element;
                    return;
                case "menu":
                    target.Flyout.IsPresented = !target.Flyout.IsPresented;
                    return;
                case "toolbar":
                    ((IMenuItemController)target.Element).Activate();
                    return;
                case "row":
                    if (target.List != null)
                    {
                        if (target.Group >= 0)
                            target.List.NotifyRowTapped(target.Group, target.Index, (Cell)target.Element);
                        else
                            target.List.NotifyRowTapped(target.Index, (Cell)target.Element);
                    }
                    else if (target.Items is SelectableItemsView selectable)
                    {
                        if (selectable.SelectionMode == SelectionMode.Multiple)
                        {
                            if (!selectable.SelectedItems.Remove(target.Item))
                                selectable.SelectedItems.Add(target.Item);
                        }
                        else
                            selectable.SelectedItem = target.Item;
                    }
                    return;
                case "calendar":
                    throw new DeviceCommandException("tap a calendar with a date: tap " + target.Number + " <yyyy-MM-dd>");
                case "signature":
                    throw new DeviceCommandException("draw on a signature pad with: sign " + target.Number + " <x,y x,y ...>");
            }
            if (target.Item is Span span)
            {
                // The label's platform view finds the span under the finger.
                foreach (var recognizer in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    recognizer.SendTapped((View)target.Element);
                return;
            }
            switch (target.Element)
            {
                case Button button:
                    ((IButtonController)button).SendPressed();
                    ((IButtonController)button).SendReleased();
                    ((IButtonController)button).SendClicked();
                    return;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendPressed();
                    ((IButtonController)imageButton).SendReleased();
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return;
                case SwitchCell switchCell:
                    switchCell.On = !switchCell.On;
                    return;
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.NumberOfTapsRequired <= 1):
                    foreach (var recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList())
                        recognizer.SendTapped(view);
                    return;
                case VisualElement visual:
                    // Fields: the platform view takes the tap (focus, or its dialog opens).
                    var native = FormsPlatform.GetRenderer(visual)?.NativeView;
                    if (native == null)
                    {
                        visual.Focus();
                        return;
                    }
                    native.RequestFocus();
                    native.PerformClick();
                    return;
            }
            throw new DeviceCommandException("[" + target.Number + "] cannot be tapped");
        }

        /// <summary>A long press on what the target shows: the first of its views, itself first,
        /// whose platform view answers a long click.</summary>
        void HoldCommand(string rest)
        {
            NoDialogOpen();
            var target = Find(rest.Trim().Trim('"'));
            Enabled(target);
            var root = target.Element is ViewCell cell ? cell.View : target.Element as VisualElement;
            var views = root == null ? Enumerable.Empty<VisualElement>() : new[] { root }.Concat(((IElementController)root).Descendants().OfType<VisualElement>());
            if (!views.Any(view => FormsPlatform.GetRenderer(view)?.NativeView?.PerformLongClick() == true))
                throw new DeviceCommandException("[" + target.Number + "] does not answer a long press");
        }

        /// <summary>A phone gives the app its keys one at a time: after each, the app runs until no
        /// request is under way and the UI thread has had nothing to do for a moment.</summary>
        void KeyTurn()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var idle = System.Diagnostics.Stopwatch.StartNew();
            while (idle.ElapsedMilliseconds < 50 && clock.Elapsed < options.Timeout)
            {
                if (Pump() || Network.InFlight > 0 || ScreenBuilder.IsLoading)
                    idle.Restart();
                Thread.Sleep(1);
            }
        }

        void TypeCommand(string rest)
        {
            NoDialogOpen();
            var (handle, words) = Split(rest);
            var target = Find(handle, t => t.Element is InputView || t.Element is SearchBar || t.Element is EntryCell || t.Element is Slider || t.Element is Stepper);
            Enabled(target);
            switch (target.Element)
            {
                case Slider slider:
                    // The typed number becomes the value at once, here and for the Stepper below;
                    // on a phone, a slider is only dragged and a stepper is only moved by its plus
                    // and minus buttons.
                    slider.Value = double.Parse(words, CultureInfo.InvariantCulture);
                    return;
                case Stepper stepper:
                    stepper.Value = double.Parse(words, CultureInfo.InvariantCulture);
                    return;
                case EntryCell cell:
                    cell.Text = words;
                    return;
                case InputView input when input.IsReadOnly:
                    throw new DeviceCommandException("[" + target.Number + "] is read-only");
            }
            var element = (VisualElement)target.Element;
            var native = FormsPlatform.GetRenderer(element)?.NativeView as Android.Widget.TextView;
            if (native != null)
            {
                // Key by key into the platform field, as the keyboard does; behaviours may reformat.
                native.RequestFocus();
                // The field is emptied before the first key, which a keyboard alone does not do.
                // Each key then replaces the whole text instead of being inserted at the cursor.
                native.Text = "";
                foreach (var key in words)
                {
                    native.Text = (native.Text ?? "") + key;
                    KeyTurn();
                }
                native.ClearFocus();
                return;
            }
            element.Focus();
            switch (element)
            {
                case InputView input:
                    input.Text = "";
                    foreach (var key in words)
                    {
                        input.Text = (input.Text ?? "") + key;
                        KeyTurn();
                    }
                    break;
            }
            element.Unfocus();
        }

        void PickCommand(string rest)
        {
            if (AndroidSystem.TopDialog is AlertDialog && Answer(rest, false))
                return;
            NoDialogOpen();
            var (handle, item) = Split(rest);
            var target = Find(handle, t => t.Element is Picker);
            Enabled(target);
            var picker = (Picker)target.Element;
            int index = picker.Items.ToList().FindIndex(i => string.Equals(Clean(i), Clean(item), StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                index = picker.Items.ToList().FindIndex(i => (i ?? "").IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0)
                throw new DeviceCommandException("the picker has no item \"" + item + "\" (items: " + string.Join(" | ", picker.Items) + ")");
            // The platform picker opens its list as a dialog; the user chooses in it.
            var native = FormsPlatform.GetRenderer(picker)?.NativeView;
            var before = AndroidSystem.TopDialog;
            native?.PerformClick();
            if (AndroidSystem.TopDialog is AlertDialog list && list != before && list.Items.Length == picker.Items.Count)
                list.ClickItem(index);
            else
                picker.SelectedIndex = index;
        }

        void DateCommand(string rest)
        {
            var (handle, value) = Split(rest);
            if (value.Length == 0 && AndroidSystem.TopDialog is DatePickerDialog open)
            {
                var d = ParseDate(handle);
                open.UpdateDate(d.Year, d.Month - 1, d.Day);
                open.ClickButton(DialogButtonType.Positive);
                return;
            }
            NoDialogOpen();
            var date = ParseDate(value);
            var target = Find(handle, t => t.Kind == "date" || t.Kind == "calendar");
            Enabled(target);
            switch (target.Element)
            {
                case RadCalendar _:
                    TapDate(target, date);
                    return;
                case DatePicker picker:
                    // The date is set on the field without any dialog; on a phone, tapping the
                    // field opens Android's date dialog.
                    picker.Date = date;
                    return;
            }
            // A date field whose platform view opens Android's date dialog.
            var native = FormsPlatform.GetRenderer((VisualElement)target.Element)?.NativeView ?? throw new DeviceCommandException("[" + target.Number + "] shows no date dialog");
            native.PerformClick();
            if (!(AndroidSystem.TopDialog is DatePickerDialog dialog))
                throw new DeviceCommandException("[" + target.Number + "] opened no date dialog");
            dialog.UpdateDate(date.Year, date.Month - 1, date.Day);
            dialog.ClickButton(DialogButtonType.Positive);
        }

        static DateTime ParseDate(string text) =>
            DateTime.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date
                : throw new DeviceCommandException("a date is written yyyy-MM-dd");

        static TimeSpan ParseTime(string text) =>
            TimeSpan.TryParseExact(text.Trim(), new[] { @"h\:mm", @"hh\:mm" }, CultureInfo.InvariantCulture, out var time) ? time
                : throw new DeviceCommandException("a time is written HH:mm");

        void TimeCommand(string rest)
        {
            var (handle, value) = Split(rest);
            if (value.Length == 0 && AndroidSystem.TopDialog is TimePickerDialog open)
            {
                var t = ParseTime(handle);
                open.UpdateTime(t.Hours, t.Minutes);
                open.ClickButton(DialogButtonType.Positive);
                return;
            }
            NoDialogOpen();
            var time = ParseTime(value);
            var target = Find(handle, t => t.Element is TimePicker);
            Enabled(target);
            var picker = (TimePicker)target.Element;
            var native = FormsPlatform.GetRenderer(picker)?.NativeView;
            native?.PerformClick();
            if (AndroidSystem.TopDialog is TimePickerDialog dialog)
            {
                dialog.UpdateTime(time.Hours, time.Minutes);
                dialog.ClickButton(DialogButtonType.Positive);
            }
            else
                picker.Time = time;
        }

        void ToggleCommand(string rest)
        {
            NoDialogOpen();
            Tap(Find(rest.Trim().Trim('"'), t => t.Element is Switch || t.Element is CheckBox || t.Element is SwitchCell));
        }

        void SignCommand(string rest)
        {
            NoDialogOpen();
            var (handle, points) = Split(rest);
            var target = Find(handle, t => t.Element is SignaturePadView);
            var pad = (SignaturePadView)target.Element;
            Enabled(target);
            var stroke = new List<Point>();
            foreach (var pair in points.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var xy = pair.Split(',');
                if (xy.Length != 2 || !double.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) || !double.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                    throw new DeviceCommandException("points are written x,y x,y ...");
                stroke.Add(new Point(x, y));
            }
            if (stroke.Count < 2)
                throw new DeviceCommandException("a stroke needs two points or more");
            pad.AddStroke(stroke);
        }

        /// <summary>Presses a button of the open dialog, or picks one of its items.</summary>
        bool Answer(string rest, bool required)
        {
            var wanted = Clean(rest.Trim().Trim('"'));
            var dialog = AndroidSystem.TopDialog;
            if (dialog is AlertDialog alert)
            {
                var buttons = DialogButtons(alert).ToList();
                var button = buttons.FirstOrDefault(b => string.Equals(Clean(b.text), wanted, StringComparison.OrdinalIgnoreCase));
                if (button.text != null)
                {
                    alert.ClickButton(button.which);
                    return true;
                }
                int item = Array.FindIndex(alert.Items, i => string.Equals(Clean(i), wanted, StringComparison.OrdinalIgnoreCase));
                if (item < 0)
                    item = Array.FindIndex(alert.Items, i => (i ?? "").IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
                if (item >= 0)
                {
                    alert.ClickItem(item);
                    return true;
                }
                button = buttons.FirstOrDefault(b => b.text.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0);
                if (button.text != null)
                {
                    alert.ClickButton(button.which);
                    return true;
                }
                if (required)
                    throw new DeviceCommandException("the dialog has no \"" + wanted + "\" (answer: " + string.Join(" | ", buttons.Select(b => b.text).Concat(alert.Items)) + ")");
                return false;
            }
            if (required)
                throw new DeviceCommandException("no dialog is open");
            return false;
        }

        void FileCommand(string rest)
        {
            if (pendingFile == null || pendingFile.Task.IsCompleted)
                throw new DeviceCommandException("no file picker is open");
            var path = Path.GetFullPath(rest.Trim().Trim('"'));
            if (!File.Exists(path))
                throw new DeviceCommandException("no such file: " + path);
            pendingFile.TrySetResult(path);
        }

        /// <summary>The Back key: the file picker, else an open dialog, else the top popup, else the
        /// activity (the page's own Back).</summary>
        void Back()
        {
            if (pendingFile != null && !pendingFile.Task.IsCompleted)
            {
                pendingFile.TrySetResult(null);
                return;
            }
            var popup = ScreenBuilder.TopPopup;
            if (AndroidSystem.TopDialog == null && popup != null && AndroidSystem.IsAppInForeground)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.RemovePageAsync(popup);
                return;
            }
            AndroidSystem.PressBack();
        }

        /// <summary>An FCM message: a JSON object of data keys (values as text); a "notification"
        /// object with title and body makes it a notification message.</summary>
        Func<bool> Push(string json)
        {
            var data = new Dictionary<string, string>();
            string title = null, body = null;
            try
            {
                using var document = JsonDocument.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json);
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                    throw new DeviceCommandException("push takes a JSON object");
                foreach (var property in document.RootElement.EnumerateObject())
                {
                    if (property.Name == "notification" && property.Value.ValueKind == JsonValueKind.Object)
                    {
                        title = property.Value.TryGetProperty("title", out var t) ? t.GetString() : null;
                        body = property.Value.TryGetProperty("body", out var b) ? b.GetString() : null;
                    }
                    else
                        data[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                }
            }
            catch (JsonException e)
            {
                throw new DeviceCommandException("push takes a JSON object: " + e.Message);
            }
            var delivery = AndroidSystem.DeliverMessage(new RemoteMessage(data, title, body, "m" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            delivery.ContinueWith(t => Post(() => Crashed(t.Exception)), TaskContinuationOptions.OnlyOnFaulted);
            return () => delivery.IsCompleted;
        }

        static void Post(Action action) => Android.OS.Looper.MainLooper.Post(action);

        void Notifications()
        {
            var tray = AndroidSystem.Tray;
            var text = new StringBuilder("tray:" + (tray.Count == 0 ? " (empty)" : ""));
            for (int i = 0; i < tray.Count; i++)
            {
                var extras = tray[i].Notification.Extras;
                text.Append("\n  [").Append(i + 1).Append("] ").Append(extras.GetString(Notification.ExtraTitle));
                var body = extras.GetString(Notification.ExtraText);
                if (!string.IsNullOrWhiteSpace(body))
                    text.Append(": ").Append(body);
                var sub = extras.GetString(Notification.ExtraSubText);
                if (!string.IsNullOrWhiteSpace(sub))
                    text.Append(" (").Append(sub).Append(")");
            }
            notes.Add(text.ToString());
        }

        void Open(string rest)
        {
            var tray = AndroidSystem.Tray;
            if (!int.TryParse(rest.Trim(), out var n) || n < 1 || n > tray.Count)
                throw new DeviceCommandException("open takes the number of a tray entry (1.." + tray.Count + "; see notifications)");
            var entry = tray[n - 1];
            AndroidSystem.OpenNotification(entry.Id, entry.Tag);
        }
    }
}
