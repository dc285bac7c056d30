/*
 * Disposable stepper: Increment advances one step and Dispose ends the set.
 */
using System;

namespace Common.Progress
{
    public interface IProgressIncrementer : IDisposable
    {
        void Increment();
    }
}
