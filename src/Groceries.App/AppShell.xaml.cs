/*
 * Shell page built from its XAML, which InitializeComponent loads.
 */
namespace Groceries.App;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
    }
}
