/*
 * Stateless relay: Increment raises Incremented and Dispose raises Disposed, and
 * ProgressObject.GetIncrementer wires these to its own Increment and End.
 */
namespace Common.Progress
{
    using System;

    internal class ProgressIncrementer : IProgressIncrementer
    {
        public event EventHandler Incremented;

        protected virtual void OnIncremented()
        {
            this.Incremented?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Disposed;

        protected virtual void OnDisposed()
        {
            this.Disposed?.Invoke(this, EventArgs.Empty);
        }

        public void Increment()
        {
            this.OnIncremented();
        }

        /// <summary>
        /// Holds no disposed flag, so each call raises Disposed again.
        /// </summary>
        public void Dispose()
        {
            this.OnDisposed();
        }
    }
}
