// Stand-in for the phone (the device), part of the test host: the screen, shown as text, and the finger, read from lines.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace RenriRen.Host;

/// <summary>Where the host finds the popups a popup library shows: the shown ones, oldest first, and how to close one.</summary>
public sealed record PopupSource(Func<IEnumerable<Element>> Shown, Func<Element, Task> Close);

/// <summary>One numbered thing on the screen: tap it, or type into it.</summary>
public sealed record ScreenItem(int Number, string Text, Element Element, Action Tap, Action<string> Type);

/// <summary>Prints the top of what is shown (dialog, else popup, else the current page) and carries out commands.</summary>
public sealed class Screen(HostApp app)
{
    /// <summary>Where screens and host messages go.</summary>
    public static TextWriter Out { get; set; } = Console.Out;

    /// <summary>The popup stand-ins' state (last source = drawn on top): Mopups' stack, CommunityToolkit's popups.</summary>
    public static List<PopupSource> PopupSources { get; } = new()
    {
        new(() => Mopups.Services.MopupService.Instance.PopupStack, _ => Mopups.Services.MopupService.Instance.PopAsync()),
        new(() => CommunityToolkit.Maui.Views.Popup.CurrentPopups, p => { ((CommunityToolkit.Maui.Views.Popup)p).Close(); return Task.CompletedTask; }),
    };

    static Screen() => CommunityToolkit.Maui.Alerts.Toast.Shown += Toast;

    /// <summary>Toast messages shown so far; the toast stand-in reaches them through <see cref="Toast"/>.</summary>
    public static ConcurrentQueue<string> Toasts { get; } = new();

    public static void Toast(string message) { Toasts.Enqueue(message); Print("[toast] " + message); }

    public static void Print(string text) { lock (Out) Out.WriteLine(text); }

    /// <summary>The numbered things of the last <see cref="Render"/>.</summary>
    public IReadOnlyList<ScreenItem> Items => items;

    List<ScreenItem> items = new();
    StringBuilder text;
    readonly ConditionalWeakTable<Element, Dictionary<(DataTemplate, object), Element>> realised = new();

    /// <summary>Reads commands until "quit" or the end of input, printing the screen after each.</summary>
    public void Run(TextReader input)
    {
        Print(Show());
        while (input.ReadLine() is { } line)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            if (line == "quit") return;
            Print("> " + line);
            Print(Command(line));
        }
    }

    /// <summary>Waits until the app is idle, then gives the screen's text.</summary>
    public string Show()
    {
        if (!UiLoop.Main.WaitIdle()) Print("[host] still busy after 10 s");
        try { return UiLoop.Main.Invoke(Render); }
        catch (Exception e) { return "[error] " + e; }
    }

    /// <summary>Carries out one command on the UI loop, waits until idle, and gives the screen after it.</summary>
    public string Command(string line)
    {
        string answer;
        try { answer = UiLoop.Main.Invoke(() => Execute(line)); }
        catch (Exception e) { answer = "[error] " + e; }
        if (answer != null) Print(answer);
        return Show();
    }

    /// <summary>The number of the first item of the last screen whose text contains <paramref name="text"/>, or 0.</summary>
    public int Number(string text) => items.FirstOrDefault(i => i.Text.Contains(text, StringComparison.OrdinalIgnoreCase))?.Number ?? 0;

    /// <summary>Carries out one command (tap n, type n text, back); returns a message when it could not.</summary>
    public string Execute(string line)
    {
        var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        ScreenItem Item() => parts.Length > 1 && int.TryParse(parts[1], out var n) && n >= 1 && n <= items.Count ? items[n - 1] : null;
        switch (parts[0])
        {
            case "tap" or "type" when Item() == null:
                return $"[host] no [{(parts.Length > 1 ? parts[1] : "")}] on the screen";
            case "tap" when Item() is { } i:
                if (i.Tap == null) return $"[host] [{i.Number}] can't be tapped";
                if (i.Element is VisualElement { IsEnabled: false }) return $"[host] [{i.Number}] is off";
                i.Tap();
                return null;
            case "type" when Item() is { } i:
                if (i.Type == null) return $"[host] [{i.Number}] takes no text";
                i.Type(parts.Length > 2 ? parts[2] : "");
                return null;
            case "back":
                return Back() ? null : "[host] nothing to go back to";
            default:
                return "[host] commands: tap n | type n text | back | quit";
        }
    }

    /// <summary>Back: cancels the dialog or closes the top popup, else the device's back button.</summary>
    public bool Back()
    {
        if (Dialogs.Top is { } d) { d.Cancel(); return true; }
        if (TopPopup() is { } popup) { _ = popup.source.Close(popup.element); return true; }
        if (((IWindow)app.Window).BackButtonClicked()) return true;
        if (app.Window.Navigation.ModalStack.Count > 0) { _ = app.Window.Navigation.PopModalAsync(); return true; }
        if (app.RootPage is Shell shell && shell.Navigation.NavigationStack.Count > 1) { _ = shell.GoToAsync(".."); return true; }
        if (app.CurrentPage.Navigation.NavigationStack.Count > 1) { _ = app.CurrentPage.Navigation.PopAsync(); return true; }
        return false;
    }

    (PopupSource source, Element element)? TopPopup()
    {
        foreach (var s in Enumerable.Reverse(PopupSources))
            if (s.Shown()?.LastOrDefault() is { } e) return (s, e);
        return null;
    }

    /// <summary>Builds the text of what is shown now and numbers its tappable things (on the UI loop).</summary>
    public string Render()
    {
        app.AttachShown();
        items = new();
        text = new StringBuilder();
        if (Dialogs.Top is { } d) RenderDialog(d);
        else if (TopPopup() is { } popup)
        {
            Line(0, $"=== popup: {Title(popup.element)} ===");
            Walk(popup.element, 0, false);
        }
        else
        {
            var page = app.CurrentPage;
            Line(0, $"=== {Title(page)} ===");
            if (app.RootPage is Shell shell && ShellContent(shell) is View content) Walk(content, 0, false);
            else
            {
                Walk(page, 0, false);
                if (app.RootPage is Shell sh) ShellTabs(sh);
            }
        }
        return text.ToString().TrimEnd();
    }

    void RenderDialog(Dialog d)
    {
        Line(0, $"=== dialog: {d.Title} ===");
        if (!string.IsNullOrEmpty(d.Message)) Line(0, d.Message);
        if (d.HasInput) Add(0, $"{d.Placeholder ?? "text"}: {d.Input}", null, null, t => d.Input = t);
        foreach (var b in d.Buttons) Add(0, b, null, () => d.Answer(b), null);
    }

    static string Title(Element e) => e is Page { Title: { Length: > 0 } t } ? t : e?.GetType().Name;

    /// <summary>A shell with a view of its own (SimpleShell's Content) shows that view; its navigation host shows the current page.</summary>
    static View ShellContent(Shell shell) => shell.GetType().GetProperty("Content")?.GetValue(shell) as View;

    void ShellTabs(Shell shell)
    {
        if (shell.CurrentItem is not { } item || !Shell.GetTabBarIsVisible(shell.CurrentPage ?? (Page)shell)) return;
        var tabs = item.Items.Where(s => s.IsVisible).ToList();
        if (tabs.Count < 2) return;
        Line(0, "--- tabs ---");
        foreach (var s in tabs)
            Add(0, (s == item.CurrentItem ? "* " : "") + s.Title, null, () =>
            {
                if (s == item.CurrentItem) _ = s.Navigation.PopToRootAsync(); // a tab tapped again goes back to its first page
                else ((IShellItemController)item).ProposeSection(s, true);
            }, null);
    }

    void Line(int depth, string s) => text.Append(' ', depth * 2).AppendLine(s);

    void Add(int depth, string s, Element e, Action tap, Action<string> type)
    {
        var item = new ScreenItem(items.Count + 1, s, e, tap, type);
        items.Add(item);
        var off = e is VisualElement { IsEnabled: false } ? " (off)" : "";
        Line(depth, $"[{item.Number}] {s}{off}".TrimEnd());
    }

    /// <summary>Prints an element and what it holds. Inside a tappable thing (<paramref name="inTap"/>) its texts are already said.</summary>
    void Walk(Element e, int depth, bool inTap)
    {
        if (e == null || e is VisualElement { IsVisible: false }) return;
        if (e is View v && e is not (Button or ImageButton or InputView) && HasTap(v))
        {
            Add(depth, Readable(v), v, () => Tap(v), null);
            inTap = true;
            depth++;
        }
        switch (e)
        {
            case TextCell tc when !inTap:
                foreach (var t in new[] { tc.Text, tc.Detail }.Where(t => !string.IsNullOrEmpty(t))) Line(depth, t);
                return;
            case InputView input when input is Entry or Editor or SearchBar:
                Add(depth, $"{Hint(input)}: {(input is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text)}",
                    input, null, t => input.Text = t);
                return;
            case Button b:
                Add(depth, Readable(b), b, b.SendClicked, null);
                return;
            case ImageButton ib:
                // A tap reaches both the button's Clicked and its own tap gestures, as on the phone.
                Add(depth, Readable(ib), ib, () => { ib.SendClicked(); Tap(ib); }, null);
                return;
            case Picker p:
                // A tap opens the list of choices, as on Android; the one chosen becomes the selection.
                Add(depth, $"{Hint(p)}: {(p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")}", p, () => Dialogs.Choose(Hint(p), p.Items.ToList(), i => p.SelectedIndex = i), null);
                return;
            case Switch sw:
                Add(depth, $"switch {(sw.IsToggled ? "on" : "off")}", sw, () => sw.IsToggled = !sw.IsToggled, null);
                return;
            case Label l when !inTap:
                if (LabelText(l) is { Length: > 0 } s) Line(depth, s);
                return;
            case Image { Source: FileImageSource { File: { } file } } when !inTap && Path.IsPathRooted(file):
                // A photo from the phone's storage is shown by its path; the app's own icons are left out.
                Line(depth, $"(photo {file})");
                return;
            case WebView web when !inTap:
                // A web page can't be shown as text: its address stands for it.
                Line(depth, $"(web page: {(web.Source as UrlWebViewSource)?.Url})");
                return;
            case View when !inTap && e.GetType().GetProperty("DocumentSource")?.GetValue(e) is Stream document:
                // A document viewer (the PDF view): its pages can't be shown as text, its size stands for them.
                Line(depth, $"(document: {document.Length} bytes)");
                return;
            case ActivityIndicator { IsRunning: true } when !inTap:
                Line(depth, "(busy)");
                return;
            case ListView lv:
                WalkList(lv, lv.ItemsSource, lv.ItemTemplate, lv.IsGroupingEnabled, lv.GroupHeaderTemplate, null,
                    (item, cell, gi, ii) => lv.NotifyRowTapped(gi, ii, cell as Cell), depth, inTap);
                return;
            case ItemsView iv:
                WalkItemsView(iv, depth, inTap);
                return;
            case SwipeView sw:
                // A swipe that reveals an item and then taps it is one tap here.
                Walk(sw.Content, depth, inTap);
                foreach (var si in new[] { sw.LeftItems, sw.RightItems, sw.TopItems, sw.BottomItems }.SelectMany(s => s ?? []).OfType<Element>())
                    Add(depth, "swipe: " + Readable(si), si, ((Microsoft.Maui.ISwipeItem)si).OnInvoked, null);
                return;
        }
        if (e is View && Bool(e, "IsChecked") is { } isChecked)
        {
            Add(depth, $"[{(isChecked ? "x" : " ")}] {e.GetType().GetProperty("Text")?.GetValue(e) ?? e.GetType().GetProperty("Content")?.GetValue(e) as string}", e, () => Toggle(e), null);
            return;
        }
        if (GenericList(e) is { } g)
        {
            if (Children(e).Any()) WalkOwnItems(e, g.tap, depth, inTap);
            else WalkList(e, g.source, g.template, false, null, null, g.tap, depth, inTap);
            return;
        }
        if (app.RootPage is Shell shell && IsNavigationHost(e))
        {
            Walk(shell.CurrentPage, depth, inTap);
            return;
        }
        foreach (var c in Children(e)) Walk(c, depth, inTap);
    }

    static bool IsNavigationHost(Element e) => e.GetType().Name.EndsWith("NavigationHost");

    static IEnumerable<Element> Children(Element e) => e is IVisualTreeElement vt
        ? vt.GetVisualChildren().OfType<Element>()
        : e.LogicalChildren;

    static string Hint(View input)
    {
        foreach (var p in new[] { input.Parent, input.Parent?.Parent }.Where(p => p is not null and not Page))
            if (p.GetType().GetProperty("Hint")?.GetValue(p) is string { Length: > 0 } hint) return hint;
        if (input is Picker picker) return picker.Title ?? "picker";
        return input is InputView { Placeholder: { Length: > 0 } ph } ? ph : input is Editor ? "editor" : "entry";
    }

    static string LabelText(Label l) => l.FormattedText is { } f ? string.Concat(f.Spans.Select(s => s.Text)) : l.Text;

    /// <summary>The readable text inside an element: its own text, else the texts it holds, else a name to know it by.</summary>
    static string Readable(Element e)
    {
        var own = e switch
        {
            Button b => b.Text,
            Label l => LabelText(l),
            _ => e.GetType().GetProperty("Text")?.GetValue(e) as string,
        };
        if (!string.IsNullOrWhiteSpace(own)) return own;
        var texts = new List<string>();
        if (Dot(e)) texts.Add("●");
        Collect(e, texts);
        if (texts.Count > 0) return string.Join(" | ", texts);
        if (e is VisualElement { AutomationId: { Length: > 0 } id }) return id;
        var handler = HandlerNames(e).FirstOrDefault();
        if (handler != null) return handler;
        return ImageFile(e) ?? $"({e.GetType().Name})";
    }

    /// <summary>A filled circle (a calendar day's mark) is shown as a dot before what it holds.</summary>
    static bool Dot(Element e) => e is Border { Background: SolidColorBrush, StrokeShape: Microsoft.Maui.Controls.Shapes.RoundRectangle r } b
        && b.WidthRequest > 0 && r.CornerRadius.TopLeft * 2 >= b.WidthRequest;

    static void Collect(Element e, List<string> texts)
    {
        foreach (var c in Children(e))
        {
            if (c is VisualElement { IsVisible: false }) continue;
            if (Dot(c)) texts.Add("●");
            var s = c switch { Label l => LabelText(l), Button b => b.Text, InputView i => i.Text, _ => null };
            if (!string.IsNullOrWhiteSpace(s)) texts.Add(s.Trim());
            else Collect(c, texts);
        }
    }

    static string ImageFile(Element e)
    {
        var source = e.GetType().GetProperty("Source")?.GetValue(e) ?? e.GetType().GetProperty("ImageSource")?.GetValue(e);
        if (source is FileImageSource f) return $"({f.File})";
        return Children(e).Select(ImageFile).FirstOrDefault(s => s != null);
    }

    /// <summary>Names of the methods subscribed to Clicked or Tapped: the last way to tell a text-less button.</summary>
    static IEnumerable<string> HandlerNames(Element e)
    {
        var owners = new List<object> { e };
        if (e is View v) owners.AddRange(v.GestureRecognizers);
        foreach (var o in owners)
            for (var t = o.GetType(); t != null; t = t.BaseType)
                foreach (var name in new[] { "Clicked", "Tapped" })
                    if (t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetValue(o) is Delegate d)
                        foreach (var h in d.GetInvocationList())
                            if (MethodName(h.Method.Name) is { } n) yield return n;
    }

    // A local function compiles to "<Outer>g__Name|n"; other compiler-made names (lambdas) say nothing.
    static string MethodName(string name) =>
        name.IndexOf("g__") is var i and >= 0 ? name[(i + 3)..].Split('|')[0] : name.StartsWith('<') ? null : name;

    static bool? Bool(object o, string name) => o.GetType().GetProperty(name)?.GetValue(o) as bool?;

    static void Toggle(Element e)
    {
        var p = e.GetType().GetProperty("IsChecked")!;
        p.SetValue(e, e is RadioButton || !(bool)p.GetValue(e)!);
    }

    static IEnumerable<TapGestureRecognizer> Taps(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>()
        .Where(t => t.Command != null || TappedField.GetValue(t) != null);

    static readonly FieldInfo TappedField = typeof(TapGestureRecognizer).GetField("Tapped", BindingFlags.Instance | BindingFlags.NonPublic)!;
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    static bool HasTap(View v) => Taps(v).Any();

    static void Tap(View v)
    {
        foreach (var t in Taps(v).ToList()) SendTapped.Invoke(t, [v, null]);
    }

    void WalkItemsView(ItemsView iv, int depth, bool inTap)
    {
        var grouped = iv is GroupableItemsView { IsGrouped: true } gv ? gv : null;
        Action<object, Element, int, int> tap = null;
        if (iv is SelectableItemsView sv && sv.SelectionMode != SelectionMode.None)
            tap = (item, _, _, _) =>
            {
                if (sv.SelectionMode == SelectionMode.Single) sv.SelectedItem = item;
                else if (sv.SelectedItems.Contains(item)) sv.SelectedItems.Remove(item);
                else sv.SelectedItems.Add(item);
            };
        if (iv is StructuredItemsView { Header: { } h } shv) Header(iv, h, shv.HeaderTemplate, depth, inTap);
        var any = WalkList(iv, iv.ItemsSource, iv.ItemTemplate, grouped != null, grouped?.GroupHeaderTemplate, grouped?.GroupFooterTemplate, tap, depth, inTap);
        if (!any && (iv.EmptyView != null || iv.EmptyViewTemplate != null)) Header(iv, iv.EmptyView, iv.EmptyViewTemplate, depth, inTap);
        if (iv is StructuredItemsView { Footer: { } f } sfv) Header(iv, f, sfv.FooterTemplate, depth, inTap);
    }

    void Header(Element list, object value, DataTemplate template, int depth, bool inTap)
    {
        if (value is View v) { Walk(v, depth, inTap); return; }
        if (template != null) { Walk(Realise(list, value, template), depth, inTap); return; }
        if (value is string s && !inTap) Line(depth, s);
    }

    /// <summary>
    /// Any other list control (a stand-in's) with ItemsSource and ItemTemplate. A tap on an item calls its SelectItem(item)
    /// if it has one, else sets SelectedItem (not with SelectionMode None).
    /// </summary>
    static (IEnumerable source, DataTemplate template, Action<object, Element, int, int> tap)? GenericList(Element e)
    {
        var t = e.GetType();
        if (t.GetProperty("ItemsSource")?.GetValue(e) is not IEnumerable source || t.GetProperty("ItemTemplate") is not { } template) return null;
        Action<object, Element, int, int> tap = null;
        if (t.GetProperty("SelectionMode")?.GetValue(e)?.ToString() != "None")
        {
            if (t.GetMethod("SelectItem", [typeof(object)]) is { } select) tap = (item, _, _, _) => select.Invoke(e, [item]);
            else if (t.GetProperty("SelectedItem") is { CanWrite: true } selected) tap = (item, _, _, _) => selected.SetValue(e, item);
        }
        return (source, template.GetValue(e) as DataTemplate, tap);
    }

    /// <summary>A list control that made its own children: each child with an item as BindingContext is that item.</summary>
    void WalkOwnItems(Element list, Action<object, Element, int, int> tap, int depth, bool inTap)
    {
        var i = 0;
        foreach (var child in Children(list))
        {
            if (tap != null && child is not VisualElement { IsVisible: false })
            {
                var (item, index) = (child.BindingContext, i);
                Add(depth, "- " + Readable(child), child, () => tap(item, child, 0, index), null);
                Walk(child, depth + 1, true);
            }
            else Walk(child, depth, inTap);
            i++;
        }
    }

    /// <summary>Lays out a list through its item template; returns whether it had any item.</summary>
    bool WalkList(Element list, IEnumerable source, DataTemplate template, bool grouped, DataTemplate groupHeader, DataTemplate groupFooter,
        Action<object, Element, int, int> tap, int depth, bool inTap)
    {
        if (source == null) return false;
        var any = false;
        var groups = grouped ? source.Cast<object>().ToList() : [source];
        for (var gi = 0; gi < groups.Count; gi++)
        {
            if (grouped && groupHeader != null) Walk(Realise(list, groups[gi], groupHeader), depth, inTap);
            var ii = 0;
            foreach (var item in (groups[gi] as IEnumerable ?? Array.Empty<object>()).Cast<object>().ToList())
            {
                any = true;
                var view = Realise(list, item, template);
                if (tap != null && view is not VisualElement { IsVisible: false })
                {
                    var (g, i) = (gi, ii);
                    Add(depth, "- " + Readable(view is ViewCell vc ? vc.View : view), view is VisualElement ? view : null, () => tap(item, view, g, i), null);
                    Walk(view, depth + 1, true);
                }
                else Walk(view, depth, inTap);
                ii++;
            }
            if (grouped && groupFooter != null) Walk(Realise(list, groups[gi], groupFooter), depth, inTap);
        }
        return any;
    }

    /// <summary>The template's content for an item, made once per list, template and item, with the item as BindingContext.</summary>
    Element Realise(Element list, object item, DataTemplate template)
    {
        var cache = realised.GetOrCreateValue(list);
        var key = (template, item ?? list);
        if (cache.TryGetValue(key, out var done)) return done;
        var chosen = template is DataTemplateSelector sel ? sel.SelectTemplate(item, list) : template;
        var content = chosen?.CreateContent() as Element ?? new Label { Text = item?.ToString() };
        content.BindingContext = item;
        content.Parent = list;
        return cache[key] = content;
    }
}
