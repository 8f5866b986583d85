/*
 * Tests two shared helpers on their own, with no app or back end: nested IsWorkingService scopes
 * and InsertElementAtPositionByOrder.
 */
using System.Collections.ObjectModel;
using Cloud.Dralenex.Shared.Maui.Services;
using Cloud.Dralenex.Shared.Shared.Helpers;
using Xunit;

namespace Groceries.Tests;

public class RulesTests
{
    [Fact]
    public void NestedScopesKeepWorkingUntilTheLastIsDisposed()
    {
        var service = new IsWorkingService();
        var outer = service.GetWorkingScope();
        var inner = service.GetWorkingScope();
        inner.Dispose();
        Assert.True(service.IsWorking);
        outer.Dispose();
        Assert.False(service.IsWorking);
    }

    [Fact]
    public void InsertElementAtPositionByOrderPlacesTheElementWhereTheOrderPutsIt()
    {
        // Inserting into B,D, the elements A, C and E land at the start, middle and end. For C,
        // the ordered list B,C,D puts it at index 1.
        foreach (var (element, expected) in new[] { ("A", "A,B,D"), ("C", "B,C,D"), ("E", "B,D,E") })
        {
            var collection = new ObservableCollection<string>(["B", "D"]);
            collection.InsertElementAtPositionByOrder(element, o => o.OrderBy(a => a), (a, b) => a == b);
            Assert.Equal(expected, string.Join(",", collection));
        }
    }
}
