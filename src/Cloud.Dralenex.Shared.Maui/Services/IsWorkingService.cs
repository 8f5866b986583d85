using CommunityToolkit.Mvvm.ComponentModel;

namespace Cloud.Dralenex.Shared.Maui.Services;

/// <summary>
/// Counts the open working scopes; IsWorking is true while any is open. Scopes are opened and
/// closed from several threads.
/// </summary>
public class IsWorkingService : ObservableObject
{
    private int _count;

    public bool IsWorking => Volatile.Read(ref _count) > 0;

    public WorkingScope GetWorkingScope() => new WorkingScope(this);

    public void Increment()
    {
        if (Interlocked.Increment(ref _count) == 1) OnPropertyChanged(nameof(IsWorking));
    }

    public void Decrement()
    {
        if (Interlocked.Decrement(ref _count) == 0) OnPropertyChanged(nameof(IsWorking));
    }
}
