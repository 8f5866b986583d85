/*
 * Gives each new window a fresh AppShell as its page.
 */
namespace Groceries.App;

public class App : Application
{
    protected override Window CreateWindow(IActivationState? activationState) => new(new AppShell());
}
