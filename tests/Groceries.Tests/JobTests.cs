/*
 * Drives the app on the host as a user would, one test per job. Each test opens an AppSession,
 * seeds the back end with Post, starts on a tab and runs commands, then compares the numbered rows
 * from Run with what the back end holds. Several tests end by stopping the back end and check that
 * failed actions keep the screen and show toasts.
 */
using Xunit;
using static Groceries.Tests.AppSession;

namespace Groceries.Tests;

public class JobTests
{
    [Fact]
    public void DepartmentsAddByButtonAndEnterSkippingEmptyAndCaseDuplicateNames()
    {
        using var session = new AppSession();
        session.Post("departments", new { name = "Latticini" });
        var host = session.Start("Reparti");

        // The entry is still empty, so this tap must add nothing, as the three final rows bear
        // out.
        host.Run("tap AddButton");
        host.Run("type NewNameEntry Frutta");
        host.Run("tap AddButton");
        host.Run("type NewNameEntry Bevande");
        // Tapping an Entry raises its Completed event, as Enter would, so Bevande is added without
        // the button.
        host.Run("tap NewNameEntry");
        // This differs from Frutta only in case, so the last tap must not add a fourth department.
        host.Run("type NewNameEntry frutta");

        // Rows come sorted by name, not in the order they were added, and each row shows its label
        // and then its buttons by StyleId.
        Assert.Equal(["1. Bevande | DeleteButton | EditButton", "2. Frutta | DeleteButton | EditButton", "3. Latticini | DeleteButton | EditButton"],
                     Rows(host.Run("tap AddButton")));
        // StoredNames sorts, so this checks that the back end got exactly these three names.
        Assert.Equal(["Bevande", "Frutta", "Latticini"], session.StoredNames("departments"));
    }

    [Fact]
    public void DepartmentsRenameAndSaveCancelAndDelete()
    {
        using var session = new AppSession();
        session.Post("departments", new { name = "Frutta" });
        session.Post("departments", new { name = "Latticini" });
        var host = session.Start("Reparti");

        host.Run("tap 1 EditButton");
        // Row 1 is Frutta, first by name. In edit mode its entry shows in brackets, and Save and
        // Cancel replace Delete and Edit.
        Assert.Equal("1. [Verdura] | SaveButton | CancelButton", Rows(host.Run("type 1 EditNameEntry Verdura"))[0]);
        Assert.Equal(["1. Latticini | DeleteButton | EditButton", "2. Verdura | DeleteButton | EditButton"], Rows(host.Run("tap 1 SaveButton")));
        Assert.Equal(["Latticini", "Verdura"], session.StoredNames("departments"));

        host.Run("tap 2 EditButton");
        host.Run("type 2 EditNameEntry Pesce");
        // Index 1 is row 2: Cancel drops the typed Pesce and shows the stored Verdura again.
        Assert.Equal("2. Verdura | DeleteButton | EditButton", Rows(host.Run("tap 2 CancelButton"))[1]);

        Assert.Equal(["1. Latticini | DeleteButton | EditButton"], Rows(host.Run("tap 2 DeleteButton")));
        Assert.Equal(["Latticini"], session.StoredNames("departments"));

        // From here the back end is down, so each change below fails and must leave the screen as
        // it was.
        session.Api.StopAsync().Wait();
        host.Run("type NewNameEntry Pesce");
        Assert.Contains("[Pesce]", host.Run("tap AddButton"));
        Assert.Equal(["1. Latticini | DeleteButton | EditButton"], Rows(host.Run("tap 1 DeleteButton")));
        host.Run("tap 1 EditButton");
        // A failed save keeps the row in edit mode, and the next line shows that Cancel does too.
        Assert.Equal(["1. [Latticini] | SaveButton | CancelButton"], Rows(host.Run("tap 1 SaveButton")));
        Assert.Equal(["1. [Latticini] | SaveButton | CancelButton"], Rows(host.Run("tap 1 CancelButton")));
        // Toasts counts every toast since the session began, so four is the total for the whole
        // test.
        Assert.Equal(4, session.Toasts);
    }

    [Fact]
    public void ProductsAddWithThePickedDepartmentAndItsId()
    {
        using var session = new AppSession();
        session.Post("departments", new { name = "Frutta" });
        // Kept so that the id the back end gave this department can be compared with the product's
        // departmentId.
        var latticini = session.Post("departments", new { name = "Latticini" });
        var host = session.Start("Prodotti");

        // Run picks only a value found in the picker's ItemsSource, so this also needs the
        // departments to have loaded.
        host.Run("pick NewDepartmentPicker Latticini");
        host.Run("type NewNameEntry Yogurt");

        Assert.Equal(["1. Yogurt | Latticini | DeleteButton | EditButton"], Rows(host.Run("tap AddButton")));
        var stored = Assert.Single(session.Stored("products"));
        // The new product stores the picked department's name and id, and is active.
        Assert.Equal(("Yogurt", "Latticini", (string?)latticini["id"], true),
                     ((string?)stored["name"], (string?)stored["department"], (string?)stored["departmentId"], (bool?)stored["active"]));

        session.Api.StopAsync().Wait();
        host.Run("type NewNameEntry Latte");
        Assert.Contains("[Latte]", host.Run("tap AddButton"));
        Assert.Equal(["1. Yogurt | Latticini | DeleteButton | EditButton"], Rows(host.Run("tap 1 DeleteButton")));
        host.Run("tap 1 EditButton");
        Assert.Contains("SaveButton", Rows(host.Run("tap 1 SaveButton"))[0]);
        Assert.Contains("SaveButton", Rows(host.Run("tap 1 CancelButton"))[0]);
        Assert.Equal(4, session.Toasts);
    }

    [Fact]
    public void ProductsEditDepartmentAndSaveCancelAndDelete()
    {
        using var session = new AppSession();
        var frutta = session.Post("departments", new { name = "Frutta" });
        var latticini = session.Post("departments", new { name = "Latticini" });
        session.Post("products", new { name = "Mele", department = "Frutta", departmentId = (string?)frutta["id"], active = true });
        var host = session.Start("Prodotti");

        host.Run("tap 1 EditButton");
        // Inside row 1, the edit-mode picker is found by the same name as the page's picker for
        // new products.
        host.Run("pick 1 NewDepartmentPicker Latticini");
        Assert.Equal(["1. Mele | Latticini | DeleteButton | EditButton"], Rows(host.Run("tap 1 SaveButton")));
        var stored = Assert.Single(session.Stored("products"));
        // Saving changes the stored department id as well as the name.
        Assert.Equal(("Latticini", (string?)latticini["id"]), ((string?)stored["department"], (string?)stored["departmentId"]));

        host.Run("tap 1 EditButton");
        host.Run("type 1 EditNameEntry Pere");
        host.Run("pick 1 NewDepartmentPicker Frutta");
        Assert.Equal(["1. Mele | Latticini | DeleteButton | EditButton"], Rows(host.Run("tap 1 CancelButton")));

        Assert.Empty(Rows(host.Run("tap 1 DeleteButton")));
        Assert.Empty(session.Stored("products"));
    }

    [Fact]
    public void ShoppingListPopUpAddsActiveItemsWithThePickedDepartment()
    {
        using var session = new AppSession();
        session.Post("departments", new { name = "Frutta" });
        session.Post("products", new { name = "Mele", department = "Frutta", active = true });
        var host = session.Start("Lista");

        // Hidden controls are left off the screen, so the confirm button shows only once the Add
        // button has opened the pop-up.
        Assert.Contains("ConfirmAddButton", host.Run("tap AddButton"));
        host.Run("pick NewDepartmentPicker Frutta");
        host.Run("type NewNameEntry Banane");
        var screen = host.Run("tap ConfirmAddButton");
        // Banane goes above the existing Mele, and confirming closes the pop-up.
        Assert.Equal(["1. Banane | Frutta", "2. Mele | Frutta"], Rows(screen));
        Assert.DoesNotContain("ConfirmAddButton", screen);

        host.Run("tap AddButton");
        host.Run("type NewNameEntry Pane");
        // Tapping the entry confirms as the button does, and Pane shows Frutta even though no
        // department was picked this time.
        Assert.Equal(["1. Banane | Frutta", "2. Mele | Frutta", "3. Pane | Frutta"], Rows(host.Run("tap NewNameEntry")));

        host.Run("tap AddButton");
        host.Run("type NewNameEntry Sale");
        // Cancel closes the pop-up, which leaves the page's Add button as the last control shown,
        // and Sale is not stored.
        Assert.EndsWith("AddButton\n", host.Run("tap CancelAddButton"));
        Assert.Equal(["Banane", "Mele", "Pane"], session.StoredNames("products"));
        Assert.All(session.Stored("products"), o => Assert.True((bool?)o["active"]));

        session.Api.StopAsync().Wait();
        host.Run("tap AddButton");
        host.Run("type NewNameEntry Sale");
        Assert.Equal(3, Rows(host.Run("tap ConfirmAddButton")).Length);
        // The add tried with the back end stopped leaves three rows, and the whole test counts a
        // single toast.
        Assert.Equal(1, session.Toasts);
    }

    [Fact]
    public void ShoppingListTapTogglesAnItemAndMovesItsRow()
    {
        using var session = new AppSession();
        session.Post("products", new { name = "Mele", department = "Frutta", active = true });
        session.Post("products", new { name = "Latte", department = "Latticini", active = true });
        var host = session.Start("Lista");

        // Tapping row 1, Mele, marks it inactive: it is struck through, shown between tildes, and
        // moves below the active Latte.
        Assert.Equal(["1. Latte | Latticini", "2. ~Mele~ | Frutta"], Rows(host.Run("tap 1")));
        // Sorted by name, Latte comes first, so only Mele was stored as inactive.
        Assert.Equal([true, false], session.Stored("products").OrderBy(o => (string?)o["name"]).Select(o => (bool?)o["active"]));
        Assert.Equal(["1. Mele | Frutta", "2. Latte | Latticini"], Rows(host.Run("tap 2")));
        Assert.All(session.Stored("products"), o => Assert.True((bool?)o["active"]));

        session.Api.StopAsync().Wait();
        Assert.Equal(["1. Mele | Frutta", "2. Latte | Latticini"], Rows(host.Run("tap 1")));
        Assert.Equal(1, session.Toasts);
    }

    [Fact]
    public void RefreshReloadsWhatTheBackEndHoldsNowOnEveryTab()
    {
        using var session = new AppSession();
        var host = session.Start("Lista");

        foreach (var (tab, route) in new[] { ("Lista", "products"), ("Prodotti", "products"), ("Reparti", "departments") })
        {
            host.Run($"tab {tab}");
            session.Post(route, new { name = "Nuovo " + tab, active = true });
            // The item is posted after the tab has loaded, so only a reload can show it. Run looks
            // for RefreshButton in the page title when the page itself has no control by that
            // name.
            Assert.Contains("Nuovo " + tab, host.Run("tap RefreshButton"));
        }
    }

    [Fact]
    public void PageTitleShowsBusyWhileWorkRuns()
    {
        using var session = new AppSession();
        var host = session.Start("Reparti");

        // An open scope makes the title's working indicator run, which Screen shows as busy, and
        // disposing the scope clears it.
        using (host.Working.GetWorkingScope())
            Assert.Contains("== Reparti (busy) ==", host.Screen());
        Assert.Contains("== Reparti ==", host.Screen());
    }
}
