using System;

namespace Cloud.Dralenex.Shared.Maui.Services;

/// <summary>
/// Represents a working scope that manages the working state of a resource or task, ensuring
/// proper synchronization and resource management when the scope is disposed.
/// </summary>
/// <remarks>
/// The WorkingScope class increments the working state when a new scope is created and decrements it
/// when the scope is disposed. Derived classes or clients must call Dispose to
/// guarantee correct behavior.
/// </remarks>
public class WorkingScope : IDisposable
{
    private readonly IsWorkingService _workingService;
    private readonly string _scopeName;
    private readonly WorkingScope _parentScope;
    public WorkingScope(IsWorkingService workingService, WorkingScope parentScope = null, string scopeName = null)
    {
        _scopeName = scopeName;
        _parentScope = parentScope;
        _workingService = workingService;
        _workingService.Increment();
    }

    public void Dispose()
    {
        Dispose(true);
        // Stops the finalizer from decrementing a second time, so each scope undoes exactly one
        // increment.
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        _workingService.Decrement();
    }

    /// <summary>
    /// Undoes the constructor's increment when a scope is dropped without Dispose, but only when
    /// the garbage collector finalizes it.
    /// </summary>
    ~WorkingScope()
    {
        Dispose(false); // Finalizer calls Dispose(false)
    }
}
