// Stand-in for the phone: does for the app's real classes what the platform would (dispatcher,
// window handler, named font sizes), shows the current page as text and delivers typing, picking
// and taps to its controls.
using System.Reflection;
using System.Text;
using Cloud.Dralenex.Shared.Maui.Services;
using Groceries.App;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace MauiHost;

public class Host
{
    static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!;

    List<View> _rows = [];

    public Shell Shell { get; }

    public IsWorkingService Working { get; }

    Host(Shell shell, IsWorkingService working)
    {
        Shell = shell;
        Working = working;
    }

    Page Page => Shell.CurrentPage;

    View Title => Shell.GetTitleView(Page);

    /// <summary>
    /// Starts the app as a platform would, and shows its first tab.
    /// </summary>
    public static Host Start()
    {
        DispatcherProvider.SetCurrent(new HostDispatcher());
#pragma warning disable CS0612, CS0618 // Named font sizes are still served through DependencyService.
        DependencyService.Register<IFontNamedSizeService, HostFontSizes>();
#pragma warning restore CS0612, CS0618
        var mauiApp = MauiProgram.CreateMauiApp();
        var application = mauiApp.Services.GetRequiredService<IApplication>();
        IPlatformApplication.Current = new HostApplication(mauiApp.Services, application);
        var context = new MauiContext(mauiApp.Services);
        var window = (Window)application.CreateWindow(new ActivationState(context));
        var handler = new HostWindowHandler();
        handler.SetMauiContext(context);
        window.Handler = handler;
        var host = new Host((Shell)window.Page!, mauiApp.Services.GetRequiredService<IsWorkingService>());
        host.Select(host.Shell.CurrentItem.Items[0].Title);
        return host;
    }

    /// <summary>
    /// Shows the tab with this title, which creates its page and loads it; false when there is none.
    /// </summary>
    public bool Select(string title)
    {
        var section = Shell.CurrentItem.Items.FirstOrDefault(o => o.Title == title);
        if (section == null) return false;
        ((IShellItemController)Shell.CurrentItem).ProposeSection(section);
        ((IShellContentController)section.CurrentItem).GetOrCreateContent();
        WaitIdle();
        return true;
    }

    /// <summary>
    /// Waits until IsWorkingService has stayed idle a moment with no work queued, since a load may
    /// start on a worker thread after the scope that started it has ended.
    /// </summary>
    public void WaitIdle()
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        for (var quiet = 0; quiet < 3 && DateTime.UtcNow < deadline; Thread.Sleep(20))
            quiet = Working.IsWorking || ThreadPool.PendingWorkItemCount > 0 ? 0 : quiet + 1;
    }

    /// <summary>
    /// Runs one command and answers with the screen: tab TITLE, type [ROW] NAME TEXT,
    /// pick [ROW] NAME VALUE, tap ROW, tap [ROW] NAME.
    /// </summary>
    public string Run(string line)
    {
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        var rest = words.Length > 1 ? words[1] : "";
        if (words[0] == "tab") return Select(rest) ? Screen() : $"no tab {rest}\n";
        Element scope = Page;
        if (rest.Split(' ', 2) is [var first, ..] && int.TryParse(first, out var row))
        {
            if (row < 1 || row > _rows.Count) return $"no row {row}\n";
            scope = _rows[row - 1];
            rest = rest.Length > first.Length ? rest[(first.Length + 1)..] : "";
        }
        var parts = rest.Split(' ', 2);
        var target = parts[0] == "" ? scope : (scope.FindByName(parts[0]) ?? (scope == Page ? Title.FindByName(parts[0]) : null)) as Element;
        var text = parts.Length > 1 ? parts[1] : "";
        if (target != null && !Shown(target)) return $"{parts[0]} is hidden\n";
        switch (words[0], target)
        {
            case ("type", Entry entry):
                entry.Text = text;
                break;
            case ("pick", Picker picker) when picker.ItemsSource.Contains(text):
                picker.SelectedItem = text;
                break;
            case ("tap", Button button):
                ((IButtonController)button).SendClicked();
                break;
            case ("tap", Entry entry):
                entry.SendCompleted();
                break;
            case ("tap", View view) when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is { } tap:
                SendTapped.Invoke(tap, [view, null]);
                break;
            default:
                return $"cannot {line}\n";
        }
        WaitIdle();
        return Screen();
    }

    static bool Shown(Element element) =>
        element is not VisualElement { IsVisible: false } && (element.Parent == null || Shown(element.Parent));

    /// <summary>
    /// The current page as text: its title, then its visible controls in order, the list's rows
    /// numbered from 1.
    /// </summary>
    public string Screen()
    {
        var screen = new StringBuilder();
        var title = (Cloud.Dralenex.Shared.Maui.Views.PageTitle)Title;
        var busy = title.FindByName<ActivityIndicator>("WorkingIndicator").IsRunning ? " (busy)" : "";
        screen.AppendLine($"== {title.Label}{busy} ==");
        _rows = [];
        foreach (var line in Lines(Page))
            screen.AppendLine(line);
        return screen.ToString();
    }

    IEnumerable<string> Lines(Element element)
    {
        if (element is VisualElement { IsVisible: false } || element == Title) yield break;
        var text = element switch
        {
            Label label when label.TextDecorations.HasFlag(TextDecorations.Strikethrough) => $"~{label.Text}~",
            Label label => label.Text,
            Entry entry => $"[{entry.Text}]",
            Picker picker => $"{picker.Title}: {picker.SelectedItem ?? "-"}",
            Button button => button.StyleId,
            _ => null,
        };
        if (text != null) yield return text;
        if (element is CollectionView list)
        {
            foreach (var item in list.ItemsSource)
            {
                var row = (View)list.ItemTemplate.CreateContent();
                row.BindingContext = item;
                _rows.Add(row);
                yield return $"{_rows.Count}. {string.Join(" | ", Lines(row))}";
            }
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var line in Lines(child))
                yield return line;
    }
}

class HostDispatcher : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => false;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action) => throw new NotSupportedException("no timers on the host");

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("no timers on the host");

    public IDispatcher GetForCurrentThread() => this;
}

class HostApplication(IServiceProvider services, IApplication application) : IPlatformApplication
{
    public IServiceProvider Services => services;

    public IApplication Application => application;
}

class HostWindowHandler : WindowHandler
{
    protected override object CreatePlatformElement() => new();
}

#pragma warning disable CS0612, CS0618
class HostFontSizes : IFontNamedSizeService
{
    /// <summary>
    /// There is no screen, so every named size is the same.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
}
