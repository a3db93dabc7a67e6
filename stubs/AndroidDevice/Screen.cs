// Stands in for an Android phone: its display, as text. The page on screen (title, tabs, toolbar, each
// visible view in order with its text or value, list rows through their item templates, calendars with
// their appointments), popups, open dialogs, the loading dialog and toasts, and a numbered handle for
// each thing a user can act on. Views get their registered renderers as they are shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Android.StandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AActivity = Android.App.Activity;
using FormsPlatform = Xamarin.Forms.Platform.Android.Platform;

namespace AndroidDevice
{
    /// <summary>Something on screen a user can act on, with the number shown for it.</summary>
    public sealed class Target
    {
        public int Number { get; internal set; }
        /// <summary>button, link, tap, image, entry, editor, search, picker, date, time, switch,
        /// checkbox, slider, stepper, row, tab, toolbar, calendar, signature, menu.</summary>
        public string Kind { get; internal set; }
        /// <summary>What the screen shows for it (matched by "tap &lt;text&gt;").</summary>
        public string Text { get; internal set; }
        /// <summary>Other names it answers to: placeholder, title, x:Name, AutomationId, the label before it.</summary>
        public List<string> Names { get; } = new List<string>();
        public Element Element { get; internal set; }
        public bool IsEnabled { get; internal set; } = true;

        internal ListView List;
        internal int Group = -1;
        internal int Index;
        internal ItemsView Items;
        internal object Item;
        internal MultiPage<Page> Tabs;
        internal FlyoutPage Flyout;
    }

    /// <summary>One screen: its text and its handles.</summary>
    public sealed class ScreenView
    {
        public string Text { get; internal set; }
        public IReadOnlyList<Target> Targets { get; internal set; }
    }

    sealed class ScreenBuilder
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> rowViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly ConditionalWeakTable<VisualElement, object> noRenderer = new ConditionalWeakTable<VisualElement, object>();

        readonly StringBuilder text = new StringBuilder();
        readonly List<Target> targets = new List<Target>();
        readonly AActivity activity;
        readonly Action<Exception> crashed;
        int indent;
        string lastLabel;

        ScreenBuilder(AActivity activity, Action<Exception> crashed)
        {
            this.activity = activity;
            this.crashed = crashed;
        }

        public List<Target> Targets => targets;

        // ---- what is on screen ----

        /// <summary>The app's pages in front, outermost first: the activity's page (top modal or
        /// main page) down through navigation, tabbed and flyout pages; null when no Forms page shows.</summary>
        public static List<Page> PageChain(out AActivity activity)
        {
            activity = AndroidSystem.TopActivity;
            if (activity == null || !AndroidSystem.IsAppInForeground || !(activity is FormsAppCompatActivity forms) || forms.CurrentPage == null)
                return null;
            var pages = new List<Page>();
            for (Page page = forms.CurrentPage; page != null; page = Inner(page))
                pages.Add(page);
            return pages;
        }

        static Page Inner(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation: return navigation.CurrentPage;
                case FlyoutPage flyout: return flyout.Detail;
                case TabbedPage tabs: return tabs.CurrentPage;
                case CarouselPage carousel: return carousel.CurrentPage;
                default: return null;
            }
        }

        public static PopupPage TopPopup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>Identifies what fills the screen (activity, pages, popup), with a title for it;
        /// null when the app shows nothing yet.</summary>
        public static string Owner(out string title)
        {
            var pages = PageChain(out var activity);
            if (activity == null)
            {
                title = null;
                return null;
            }
            if (!AndroidSystem.IsAppInForeground)
            {
                title = "Home screen";
                return "home";
            }
            if (pages == null)
            {
                title = ActivityTitle(activity);
                return "activity:" + Id(activity);
            }
            title = Title(pages);
            var key = "activity:" + Id(activity) + string.Concat(pages.Select(p => "/" + Id(p)));
            var popup = TopPopup;
            if (popup != null)
            {
                title = "popup " + Title(new List<Page> { popup }) + " over " + title;
                key += "+" + Id(popup);
            }
            return key;
        }

        static string Id(object o) => RuntimeHelpers.GetHashCode(o).ToString("x");

        static string ActivityTitle(AActivity activity)
        {
            var info = (ActivityAttribute)Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityAttribute));
            bool splash = info?.Theme?.IndexOf("splash", StringComparison.OrdinalIgnoreCase) >= 0 || activity.GetType().Name.IndexOf("Splash", StringComparison.OrdinalIgnoreCase) >= 0;
            return (splash ? "Splash screen" : info?.Label ?? activity.GetType().Name) + "  [" + activity.GetType().Name + "]";
        }

        static string Title(List<Page> pages)
        {
            var title = pages.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? pages.Last().GetType().Name;
            return title + "  [" + string.Join(" > ", pages.Select(p => p.GetType().Name)) + "]";
        }

        /// <summary>A loading or progress dialog shows.</summary>
        public static bool IsLoading => Acr.UserDialogs.UserDialogs.Instance is Acr.UserDialogs.UserDialogsImpl impl && impl.IsHudShowing;

        // ---- the screen ----

        public static ScreenView Build(Action<Exception> crashed)
        {
            try
            {
                EnablePages();
            }
            catch (Exception e)
            {
                // The alerts a page held back run now: their exceptions are the app's.
                crashed(e);
            }
            var pages = PageChain(out var activity);
            var builder = new ScreenBuilder(activity, crashed);
            builder.Screen(pages);
            return new ScreenView { Text = builder.text.ToString(), Targets = builder.targets };
        }

        void Screen(List<Page> pages)
        {
            if (activity == null)
            {
                Line("# Home screen  (the app is not running)");
                return;
            }
            if (!AndroidSystem.IsAppInForeground)
            {
                Line("# Home screen  (the app is in the background: resume brings it back)");
                return;
            }
            if (pages == null)
            {
                Line("# " + ActivityTitle(activity));
                return;
            }
            var popup = TopPopup;
            if (popup != null)
            {
                Line("(under the popup: " + Title(pages) + ")");
                Line("# popup " + Title(new List<Page> { popup }));
                Catch(() => Walk(popup.Content));
                return;
            }
            Catch(() => Page(pages));
        }

        void Page(List<Page> pages)
        {
            var top = pages.Last();
            var header = "# " + Title(pages);
            var navigation = pages.OfType<NavigationPage>().LastOrDefault();
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(navigation.CurrentPage))
                header += "  (<- back)";
            Line(header);

            foreach (var flyout in pages.OfType<FlyoutPage>())
            {
                Line("[" + Add(new Target { Kind = "menu", Text = "menu", Flyout = flyout, Element = flyout }).Number + "] menu" + (flyout.IsPresented ? " (open)" : ""));
                if (flyout.IsPresented)
                {
                    indent++;
                    Walk(flyout.Flyout);
                    indent--;
                }
            }

            foreach (var tabs in pages.OfType<MultiPage<Page>>())
            {
                var parts = new List<string>();
                foreach (var child in tabs.Children)
                {
                    var title = string.IsNullOrWhiteSpace(child.Title) ? child.GetType().Name : child.Title;
                    var target = Add(new Target { Kind = "tab", Text = title, Element = child, Tabs = tabs });
                    parts.Add("[" + target.Number + "] " + title + (child == tabs.CurrentPage ? "*" : ""));
                }
                Line("tabs: " + string.Join(" | ", parts));
            }

            var items = new List<ToolbarItem>();
            foreach (var page in pages)
                foreach (var item in page.ToolbarItems)
                    if (!items.Contains(item))
                        items.Add(item);
            if (items.Count > 0)
            {
                var parts = new List<string>();
                foreach (var item in items)
                {
                    var name = !string.IsNullOrWhiteSpace(item.Text) ? item.Text : FileName(item.IconImageSource) ?? "(icon)";
                    var target = Add(new Target { Kind = "toolbar", Text = name, Element = item, IsEnabled = item.IsEnabled });
                    Names(target, item);
                    parts.Add("[" + target.Number + "] " + name + (item.IsEnabled ? "" : " (disabled)"));
                }
                Line("toolbar: " + string.Join(" | ", parts));
            }

            if (pages.Any(p => p.IsBusy))
                Line("(busy)");
            switch (top)
            {
                case ContentPage content:
                    Walk(content.Content);
                    break;
                default:
                    foreach (var child in top.LogicalChildren)
                        Walk(child);
                    break;
            }
        }

        /// <summary>The platform shows the app's pages: every element of the main page, the modal
        /// pages and the popups is platform-enabled (a page's alerts wait until it is).</summary>
        static void EnablePages()
        {
            var application = Xamarin.Forms.Application.Current;
            if (application?.MainPage == null || !(AndroidSystem.TopActivity is FormsAppCompatActivity))
                return;
            var roots = new List<Page> { application.MainPage };
            roots.AddRange(application.MainPage.Navigation.ModalStack);
            roots.AddRange(PopupNavigation.Instance.PopupStack);
            foreach (var root in roots)
            {
                // IsPlatformEnabled is set here directly on every page and visual element under
                // the roots, whereas in Xamarin.Forms on Android it becomes true when a renderer
                // is attached to the element, so here a page counts as shown even before any
                // renderer is made for it.
                root.IsPlatformEnabled = true;
                foreach (var element in root.Descendants().OfType<VisualElement>())
                    if (!element.IsPlatformEnabled)
                        element.IsPlatformEnabled = true;
            }
        }

        // ---- views ----

        void Walk(Element element)
        {
            if (element == null)
                return;
            if (element is VisualElement visual)
            {
                EnsureRenderer(visual);
                if (!visual.IsVisible)
                {
                    // Android makes renderers for hidden views too.
                    foreach (var child in Children(element))
                        EnsureHidden(child);
                    return;
                }
            }
            try
            {
                if (!Show(element))
                    foreach (var child in Children(element))
                        Walk(child);
            }
            catch (Exception e)
            {
                Line("(could not show " + element.GetType().Name + ": " + e.Message + ")");
            }
        }

        /// <summary>Shows a leaf or a view that shows its own content; false to walk the children.</summary>
        bool Show(Element element)
        {
            var tap = element is View v ? Tap(v) : null;
            switch (element)
            {
                case SignaturePadView pad:
                    Control("signature", pad, pad.IsBlank ? "blank" : pad.Strokes.Count() + " stroke(s)", pad.CaptionText);
                    return true;
                case RadCalendar calendar:
                    Calendar(calendar);
                    return true;
                case ListView list:
                    List(list);
                    return true;
                case ItemsView items:
                    Items(items);
                    return true;
                case Button button:
                    Control("button", button, !string.IsNullOrEmpty(button.Text) ? button.Text : FileName(button.ImageSource) ?? "(button)", null, primary: true);
                    return true;
                case ImageButton imageButton:
                    Control("button", imageButton, FileName(imageButton.Source) ?? "(image)", null, primary: true);
                    return true;
                case Entry entry:
                    bool dateField = entry.GetType().Name.Contains("DatePicker");
                    // A password entry shows one '*' per character of its text, while Android's
                    // password fields show a dot for each character.
                    var value = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : Value(entry.Text);
                    Control(dateField ? "date" : "entry", entry, value, entry.Placeholder, extra: entry.IsReadOnly ? "read-only" : null);
                    return true;
                case Editor editor:
                    Control("editor", editor, Value(editor.Text), editor.Placeholder, extra: editor.IsReadOnly ? "read-only" : null);
                    return true;
                case SearchBar search:
                    Control("search", search, Value(search.Text), search.Placeholder);
                    return true;
                case Picker picker:
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "_";
                    Control("picker", picker, selected, picker.Title, extra: "items: " + Shorten(string.Join(" | ", picker.Items)));
                    return true;
                case DatePicker datePicker:
                    // The date is always written as yyyy-MM-dd plus the day name in the invariant
                    // culture, so the text here ignores DatePicker.Format, whose default "d" makes
                    // a phone show the short date pattern of the current culture.
                    Control("date", datePicker, datePicker.Date.ToString("yyyy-MM-dd ddd", CultureInfo.InvariantCulture), null);
                    return true;
                case TimePicker timePicker:
                    // The shown time is the text of the native TextView when a renderer exists and
                    // differs from the hh:mm of Time. Without a renderer this stub falls back to a
                    // fixed 24-hour hh:mm, while a phone formats the time by TimePicker.Format.
                    var shown = (FormsPlatform.GetRenderer(timePicker)?.NativeView as Android.Widget.TextView)?.Text;
                    var time = timePicker.Time.ToString(@"hh\:mm");
                    Control("time", timePicker, string.IsNullOrEmpty(shown) || shown == time ? time : shown, null);
                    return true;
                case Switch toggle:
                    Control("switch", toggle, toggle.IsToggled ? "on" : "off", null);
                    return true;
                case CheckBox check:
                    Control("checkbox", check, check.IsChecked ? "[x]" : "[ ]", null);
                    return true;
                case Slider slider:
                    Control("slider", slider, slider.Value.ToString(CultureInfo.InvariantCulture), null, extra: slider.Minimum + ".." + slider.Maximum);
                    return true;
                case Stepper stepper:
                    Control("stepper", stepper, stepper.Value.ToString(CultureInfo.InvariantCulture), null, extra: stepper.Minimum + ".." + stepper.Maximum);
                    return true;
                case Label label:
                    var words = label.FormattedText != null ? label.FormattedText.ToString() : label.Text;
                    if (string.IsNullOrWhiteSpace(words))
                        return true;
                    if (tap != null)
                        Control("link", label, OneLine(words), null, primary: true);
                    else
                    {
                        Line(OneLine(words));
                        lastLabel = OneLine(words);
                    }
                    // A span with a tap gesture is a link of its own.
                    foreach (var span in label.FormattedText?.Spans.Where(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) ?? Enumerable.Empty<Span>())
                        Control("link", label, OneLine(span.Text), null, primary: true).Item = span;
                    return true;
                case Image image:
                    if (tap != null)
                        Control("image", image, FileName(image.Source) ?? "(image)", null, primary: true);
                    return true;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        Line("(busy...)");
                    return true;
                case ProgressBar progress:
                    Line("progress: " + Math.Round(progress.Progress * 100) + "%");
                    return true;
                case WebView web:
                    Line("web page: " + ((web.Source as UrlWebViewSource)?.Url ?? "(html)"));
                    return true;
                case BoxView _:
                    return true;
            }
            if (tap != null && element is View container)
            {
                Block(new Target { Kind = "tap", Element = container, IsEnabled = container.IsEnabled }, "tap", () =>
                {
                    foreach (var child in Children(container))
                        Walk(child);
                });
                return true;
            }
            return false;
        }

        static TapGestureRecognizer Tap(View view) =>
            view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(t => t.NumberOfTapsRequired <= 1);

        IEnumerable<Element> Children(Element element)
        {
            switch (element)
            {
                case ScrollView scroll:
                    return new Element[] { scroll.Content };
                case ContentView content when content.ControlTemplate == null:
                    return new Element[] { content.Content };
                case Grid grid:
                    return grid.Children.Select((c, i) => (c, i)).OrderBy(x => Grid.GetRow(x.c)).ThenBy(x => Grid.GetColumn(x.c)).ThenBy(x => x.i).Select(x => x.c).ToList();
                case Layout<View> layout:
                    return layout.Children.ToList();
                default:
                    return element.LogicalChildren.ToList();
            }
        }

        /// <summary>A control with a handle: "[n] kind: value  (placeholder; extra)".</summary>
        Target Control(string kind, VisualElement view, string value, string hint, string extra = null, bool primary = false)
        {
            var target = Add(new Target { Kind = kind, Element = view, Text = primary ? value : hint ?? lastLabel ?? value, IsEnabled = view.IsEnabled });
            if (!primary)
            {
                if (!string.IsNullOrWhiteSpace(hint))
                    target.Names.Add(hint);
                if (lastLabel != null)
                    target.Names.Add(lastLabel);
            }
            Names(target, view);
            var notes = new List<string>();
            if (!primary && !string.IsNullOrWhiteSpace(hint))
                notes.Add(OneLine(hint));
            if (extra != null)
                notes.Add(extra);
            if (!view.IsEnabled)
                notes.Add("disabled");
            Line("[" + target.Number + "] " + kind + ": " + value + (notes.Count > 0 ? "  (" + string.Join("; ", notes) + ")" : ""));
            lastLabel = null;
            return target;
        }

        static void Names(Target target, Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId))
                target.Names.Add(element.StyleId);
            if (!string.IsNullOrEmpty(element.AutomationId))
                target.Names.Add(element.AutomationId);
        }

        /// <summary>A handle over content: "[n] kind:" with the content indented, or on the same line
        /// when it is one plain line; the content's text is the handle's text.</summary>
        void Block(Target target, string kind, Action content)
        {
            Add(target);
            int start = text.Length;
            var label = lastLabel;
            indent++;
            content();
            indent--;
            var inner = text.ToString(start, text.Length - start);
            var lines = inner.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            target.Text = target.Text ?? string.Join(" ", lines.Where(l => !l.StartsWith("[")));
            if (string.IsNullOrEmpty(target.Text))
                target.Text = string.Join(" ", lines);
            if (label != null)
                target.Names.Add(label);
            Names(target, target.Element);
            var head = "[" + target.Number + "] " + kind + ":" + (target.IsEnabled ? "" : " (disabled)");
            text.Remove(start, text.Length - start);
            if (lines.Count == 1 && !lines[0].StartsWith("["))
                Line(head + " " + lines[0]);
            else
            {
                Line(head);
                text.Append(inner);
            }
            lastLabel = null;
        }

        // ---- lists ----

        void List(ListView list)
        {
            var header = list.HeaderElement;
            if (header is View headerView)
                Walk(headerView);
            else if (header != null)
                Line(header.ToString());
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (rows.Count == 0)
                Line("(empty list)");
            if (list.IsRefreshing)
                Line("(refreshing...)");
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < rows.Count; g++)
                {
                    var group = rows.GetGroup(g);
                    int at = text.Length;
                    if (group.HeaderContent != null)
                        Cell(group.HeaderContent);
                    int step = text.Length > at ? 1 : 0;
                    indent += step;
                    for (int i = 0; i < group.Count; i++)
                        Row(list, group[i], g, i);
                    indent -= step;
                }
            }
            else
            {
                // Every row of the list is written, however long the list is, while an Android
                // list draws only the rows that fit on the screen and makes the others as the user
                // scrolls.
                for (int i = 0; i < rows.Count; i++)
                    Row(list, rows[i], -1, i);
            }
            var footer = list.FooterElement;
            if (footer is View footerView)
                Walk(footerView);
            else if (footer != null)
                Line(footer.ToString());
        }

        void Row(ListView list, Cell cell, int group, int index)
        {
            var item = cell.BindingContext;
            var selected = item != null && Equals(list.SelectedItem, item) ? " (selected)" : "";
            Block(new Target { Kind = "row", Element = cell, List = list, Group = group, Index = index, Item = item, IsEnabled = list.IsEnabled && cell.IsEnabled },
                "row" + selected, () => Cell(cell));
        }

        void Cell(Cell cell)
        {
            switch (cell)
            {
                case ViewCell viewCell:
                    Walk(viewCell.View);
                    break;
                case SwitchCell switchCell:
                    var target = Add(new Target { Kind = "switch", Element = switchCell, Text = switchCell.Text, IsEnabled = switchCell.IsEnabled });
                    Line("[" + target.Number + "] switch: " + (switchCell.On ? "on" : "off") + "  (" + switchCell.Text + ")");
                    break;
                case EntryCell entryCell:
                    var entry = Add(new Target { Kind = "entry", Element = entryCell, Text = entryCell.Label, IsEnabled = entryCell.IsEnabled });
                    entry.Names.Add(entryCell.Placeholder ?? "");
                    Line("[" + entry.Number + "] entry: " + Value(entryCell.Text) + "  (" + entryCell.Label + ")");
                    break;
                case TextCell textCell:
                    if (!string.IsNullOrWhiteSpace(textCell.Text))
                        Line(OneLine(textCell.Text));
                    if (!string.IsNullOrWhiteSpace(textCell.Detail))
                        Line(OneLine(textCell.Detail));
                    break;
            }
        }

        void Items(ItemsView view)
        {
            var source = view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (source.Count == 0)
            {
                switch (view.EmptyView)
                {
                    case View empty: Walk(empty); break;
                    case null: Line("(empty list)"); break;
                    default: Line(view.EmptyView.ToString()); break;
                }
                return;
            }
            var selectable = view as SelectableItemsView;
            bool grouped = view is GroupableItemsView groupable && groupable.IsGrouped;
            // Every item of the source is written, grouped or not, whereas a CollectionView on
            // Android lays out only the items within its visible area.
            foreach (var entry in source)
            {
                if (grouped)
                {
                    var header = ((GroupableItemsView)view).GroupHeaderTemplate;
                    if (header != null)
                        Walk(Content(view, header, entry));
                    else
                        Line(entry.ToString());
                    indent++;
                    foreach (var item in ((IEnumerable)entry).Cast<object>())
                        ItemRow(view, selectable, item);
                    indent--;
                }
                else
                    ItemRow(view, selectable, entry);
            }
        }

        void ItemRow(ItemsView view, SelectableItemsView selectable, object item)
        {
            void Show()
            {
                if (view.ItemTemplate == null)
                    Line(item?.ToString() ?? "");
                else
                    Walk(Content(view, view.ItemTemplate, item));
            }
            if (selectable == null || selectable.SelectionMode == SelectionMode.None)
            {
                Show();
                return;
            }
            bool selected = selectable.SelectionMode == SelectionMode.Single ? Equals(selectable.SelectedItem, item) : selectable.SelectedItems?.Contains(item) == true;
            Block(new Target { Kind = "row", Element = view, Items = view, Item = item, IsEnabled = view.IsEnabled }, "row" + (selected ? " (selected)" : ""), Show);
        }

        /// <summary>The view a template makes for an item, made once per item and kept.</summary>
        static View Content(ItemsView view, DataTemplate template, object item)
        {
            var cache = rowViews.GetOrCreateValue(view);
            var key = item ?? view;
            // The view made from a template is kept for its item and reused on later screens while
            // its binding context is still that item. On Android a CollectionView recycles row
            // views as rows leave the screen and binds them to other items, so state a row view
            // holds does not stay with one item there.
            if (cache.TryGetValue(key, out var made) && made.BindingContext == item)
                return made;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, view);
            var content = template.CreateContent();
            made = content as View ?? (content as ViewCell)?.View;
            if (made == null)
                return null;
            made.BindingContext = item;
            made.Parent = view;
            cache[key] = made;
            return made;
        }

        // ---- calendar ----

        void Calendar(RadCalendar calendar)
        {
            var target = Add(new Target { Kind = "calendar", Element = calendar, Text = calendar.DisplayDate.ToString("MMMM yyyy", CultureInfo.InvariantCulture), IsEnabled = calendar.IsEnabled });
            Names(target, calendar);
            Line("[" + target.Number + "] calendar: " + target.Text + (calendar.SelectedDate != null ? "  (selected " + calendar.SelectedDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ")" : "")
                + (calendar.IsEnabled ? "  (tap " + target.Number + " <yyyy-MM-dd> | next | previous)" : "  (disabled)"));
            indent++;
            // Only days that are today, selected, disabled, coloured or that have appointments get
            // a line, so plain days of the visible month are left out of the text, unlike the
            // calendar grid a phone draws.
            foreach (var day in calendar.VisibleDays)
            {
                var marks = new List<string>();
                if (day.IsToday) marks.Add("today");
                if (day.IsSelected) marks.Add("selected");
                if (!day.IsEnabled && calendar.IsEnabled) marks.Add("disabled");
                if (day.Style != null && day.Style.BackgroundColor != Color.Default && !day.IsToday)
                    marks.Add("marked " + day.Style.BackgroundColor.ToHex());
                if (day.Appointments.Count == 0 && marks.Count == 0)
                    continue;
                var line = day.Date.ToString("yyyy-MM-dd ddd", CultureInfo.InvariantCulture) + (marks.Count > 0 ? " (" + string.Join(", ", marks) + ")" : "");
                if (day.Appointments.Count > 0)
                    line += ": " + string.Join("; ", day.Appointments.Select(Appointment));
                Line(line);
            }
            indent--;
        }

        static string Appointment(IAppointment a)
        {
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(a.Title))
                parts.Add(OneLine(a.Title));
            if (!a.IsAllDay)
                parts.Add(a.StartDate.ToString("HH:mm", CultureInfo.InvariantCulture) + "-" + a.EndDate.ToString("HH:mm", CultureInfo.InvariantCulture));
            if (!string.IsNullOrWhiteSpace(a.Detail))
                parts.Add("(" + OneLine(a.Detail) + ")");
            return parts.Count > 0 ? string.Join(" ", parts) : "appointment";
        }

        // ---- helpers ----

        Target Add(Target target)
        {
            target.Number = targets.Count + 1;
            targets.Add(target);
            return target;
        }

        void Line(string line)
        {
            text.Append(' ', indent * 2).Append(line).Append('\n');
        }

        void Catch(Action action)
        {
            try { action(); }
            catch (Exception e) { Line("(could not show the page: " + e.Message + ")"); }
        }

        void EnsureHidden(Element element)
        {
            if (element is VisualElement visual)
                EnsureRenderer(visual);
            foreach (var child in Children(element))
                EnsureHidden(child);
        }

        void EnsureRenderer(VisualElement element)
        {
            if (activity == null || element is Page || FormsPlatform.GetRenderer(element) != null || noRenderer.TryGetValue(element, out _))
                return;
            try
            {
                if (FormsPlatform.CreateRendererWithContext(element, activity) == null)
                    noRenderer.AddOrUpdate(element, null);
            }
            catch (Exception e)
            {
                noRenderer.AddOrUpdate(element, null);
                crashed(e);
            }
        }

        static string Value(string text) => string.IsNullOrEmpty(text) ? "_" : OneLine(text);

        static string OneLine(string text) => (text ?? "").Replace("\r", "").Replace("\n", " / ").Trim();

        static string Shorten(string text) => text.Length > 200 ? text.Substring(0, 200) + "..." : text;

        static string FileName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                case FontImageSource font: return font.Glyph;
                default: return null;
            }
        }
    }
}
