using System.Collections.ObjectModel;

namespace Cloud.Dralenex.Shared.Shared.Helpers;

public static class CollectionExtensions
{
    /// <summary>
    /// Inserts the element at the index that the order gives it among the collection's items and
    /// itself; equals finds the element in the ordered items.
    /// </summary>
    public static void InsertElementAtPositionByOrder<T>(this ObservableCollection<T> collection, T element,
        Func<IEnumerable<T>, IOrderedEnumerable<T>> order, Func<T, T, bool> equals)
    {
        var index = order(collection.Append(element)).ToList().FindIndex(o => equals(o, element));
        collection.Insert(index, element);
    }
}
