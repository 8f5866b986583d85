using Cloud.Dralenex.Shared.Maui.Services;
using Maui.BindableProperty.Generator.Core;
using MauiIcons.Material.Outlined;

namespace Cloud.Dralenex.Shared.Maui.Views;

/// <summary>
/// The title of a page: its icon and label, a refresh button that runs RefreshAction and an
/// indicator while the app's IsWorkingService is working.
/// </summary>
public partial class PageTitle : ContentView
{
    [AutoBindable]
    private string _label;

    [AutoBindable]
    private MaterialOutlinedIcons _icon;

    [AutoBindable]
    private Action _refreshAction;

    /// <summary>
    /// A view made by XAML has no constructor arguments, so the app's singleton is taken from the
    /// platform's services.
    /// </summary>
    public IsWorkingService WorkingService { get; } = IPlatformApplication.Current.Services.GetService<IsWorkingService>();

    public PageTitle()
    {
        InitializeComponent();
    }

    private void RefreshButton_Clicked(object sender, EventArgs e)
    {
        RefreshAction?.Invoke();
    }
}
