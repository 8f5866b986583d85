/*
 * Checks what the app shows on start. Each tab gets its own order for the same stored data, and a
 * load that fails with the back end stopped gives a toast while the page still works.
 */
using Xunit;
using static Groceries.Tests.AppSession;

namespace Groceries.Tests;

public class StartTests
{
    [Fact]
    public void EachTabShowsWhatTheBackEndHoldsInItsOwnOrder()
    {
        using var session = new AppSession();
        session.Post("departments", new { name = "Latticini" });
        session.Post("departments", new { name = "Frutta" });
        session.Post("products", new { name = "Latte", department = "Latticini", active = true });
        session.Post("products", new { name = "Mele", department = "Frutta", active = true });
        session.Post("products", new { name = "Banane", department = "Frutta", active = false });
        session.Post("products", new { name = "Arance", department = "Frutta", active = true });
        session.Post("products", new { name = "Acqua", department = "Zuppe", active = false });
        var host = session.Start("Lista");

        // The list shows active items before struck-through inactive ones, and Frutta's active
        // items before Latticini's.
        Assert.Equal(["1. Arance | Frutta", "2. Mele | Frutta", "3. Latte | Latticini", "4. ~Acqua~ | Zuppe", "5. ~Banane~ | Frutta"],
                     Rows(host.Screen()));
        host.Run("tap AddButton");
        // The pop-up's picker accepts Latticini, so it lists the stored departments.
        Assert.Contains("Reparto: Latticini", host.Run("pick NewDepartmentPicker Latticini"));
        // Products are listed by name, none struck through, each with Delete and Edit.
        Assert.Equal(["1. Acqua | Zuppe | DeleteButton | EditButton", "2. Arance | Frutta | DeleteButton | EditButton",
                      "3. Banane | Frutta | DeleteButton | EditButton", "4. Latte | Latticini | DeleteButton | EditButton",
                      "5. Mele | Frutta | DeleteButton | EditButton"],
                     Rows(host.Run("tab Prodotti")));
        Assert.Equal(["1. Frutta | DeleteButton | EditButton", "2. Latticini | DeleteButton | EditButton"], Rows(host.Run("tab Reparti")));
    }

    [Fact]
    public void ALoadThatFailsShowsTheToastAndTheAppGoesOn()
    {
        using var session = new AppSession();
        session.Api.StopAsync().Wait();
        var host = session.Start("Reparti");

        // The failed load's toast reaches the output that the session captures.
        Assert.Contains("[toast] Impossibile caricare i dati: ", session.Output.ToString());
        Assert.Contains("[Frutta]", host.Run("type NewNameEntry Frutta"));
        // Lista also loads nothing and shows no rows.
        Assert.Empty(Rows(host.Run("tab Lista")));
    }
}
