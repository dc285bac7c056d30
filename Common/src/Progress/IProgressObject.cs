/*
 * Read-only progress value, plus an event that carries the value when it changes.
 */
using System;

namespace Common.Progress
{
    public interface IProgressObject
    {
        int Progress { get; }

        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
    }
}
