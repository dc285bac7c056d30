/*
 * Turns work done into a percentage from 0 to 100 in one of two modes: counting steps up to
 * MaxSteps, or summing the progress of child progress objects, each weighted by its factor. A
 * subclass either calls Increment, or registers children with AddChild before any work starts.
 * Once a child is added, Increment and MaxSteps changes throw. Every change to Progress raises
 * ProgressChanged, and each child's change event recalculates the parent, so progress moves upward
 * through the tree. End jumps to the final step and forwards to the children when there are any.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Common.Progress
{
    /// <summary>
    /// Base class that holds a Progress property
    /// </summary>
    public abstract class BaseProgressObject : IProgressObject
    {
        /// <summary>
        /// Completed steps in step mode. Increment raises it with Interlocked, and End sets it to
        /// the maximum.
        /// </summary>
        private int _progressStep;
        /// <summary>
        /// Null until the first AddChild. Once the bag exists, even while it is empty, Increment
        /// throws.
        /// </summary>
        private ConcurrentBag<ProgressElement> _children;
        /// <summary>
        /// Percent per unit of factor: 100 divided by the sum of all child factors. For example,
        /// factors 1 and 3 give 25.
        /// </summary>
        private float _percentFactor;

        private int _progress;
        /// <summary>
        /// Gets the progress
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            set
            {
                // Skipping equal values means listeners only hear about real changes.
                if (_progress == value) return;
                _progress = value;
                OnProgressChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating if a new step can be incremented.
        /// false when using child elemenets
        /// </summary>
        protected bool IsCanIncrement
        {
            get { return _children == null || !_children.Any(); }
        }

        /// <summary>
        /// Gets a read-only collection of children progress elements
        /// </summary>
        protected ReadOnlyCollection<ProgressElement> Children
        {
            // Copies the bag into a new list on each read, so callers get a snapshot. It is null
            // in step mode.
            get { return _children?.ToList().AsReadOnly(); }
        }

        /// <summary>
        /// Gets a value indicating the maximum steps for the progress
        /// </summary>
        protected int MaxSteps
        {
            get { return _maxSteps; }
            set { OnSetMaxSteps(value); }
        }

        /// <summary>
        /// Starts at 1 so CalculateSteps never divides by zero before MaxSteps is set.
        /// </summary>
        private int _maxSteps = 1;
        /// <summary>
        /// Gets a value indicating if the progress is started or not
        /// </summary>
        protected bool IsInProgress
        {
            get { return _children == null ? _progressStep > 0 : _children.Any(c => c.Object.Progress > 0); }
        }

        /// <summary>
        /// Event that will be raised when the progress changed
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Raise the ProgressChanged event
        /// </summary>
        protected virtual void OnProgressChanged()
        {
            var args = new ProgressChangedEventArgs(_progress);
            ProgressChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Increment the progress by one step
        /// </summary>
        protected void Increment()
        {
            if (_children != null) throw new NotSupportedException("Can't increment because using child elements");
            // Stopping at MaxSteps keeps the step percentage from going past 100.
            // The step is only raised if no other thread raised it since it was read.
            int step;
            do
            {
                step = _progressStep;
                if (step == MaxSteps) return;
            } while (Interlocked.CompareExchange(ref _progressStep, step + 1, step) != step);
            Progress = CalculateProgress();
        }

        /// <summary>
        /// Add a child progress element to calculate
        /// </summary>
        /// <param name="child">The child object</param>
        /// <param name="factor">factor to increment this object when the child progress is relative to the parent progress. default is 1</param>
        protected void AddChild(IProgressObject child, int factor = 1)
        {
            if (_children == null)
            {
                _children = new ConcurrentBag<ProgressElement>();
            }

            // Checked after the bag exists, so IsInProgress looks at the children's progress
            // rather than at steps.
            if(IsInProgress) throw new Exception("Can't add a child element when the process started");

            _children.Add(new ProgressElement(child, factor));

            // Any change in a child recomputes the whole parent percentage.
            child.ProgressChanged += (sender, args) => Progress = CalculateProgress();

            // Recomputed on every add, so earlier children's weights shrink as new factors join
            // the sum.
            _percentFactor = 100f / _children.Sum(c => c.Factor);
        }

        /// <summary>
        /// Calculate the progress (depends on children or steps)
        /// </summary>
        /// <returns>progress</returns>
        protected virtual int CalculateProgress()
        {
            if (_children != null) return CalculateChildren();
            return CalculateSteps();
        }

        /// <summary>
        /// Calculates the progress by steps
        /// </summary>
        /// <returns>progress</returns>
        protected virtual int CalculateSteps()
        {
            if (_progressStep == _maxSteps) return 100;
            // For example, with 3 steps, step 1 gives 1 / 0.03, truncated to 33. Step 3 is caught
            // above and gives exactly 100.
            return (int)(_progressStep / (_maxSteps / 100f));
        }

        /// <summary>
        /// Calculate the progress by children
        /// </summary>
        /// <returns>progress</returns>
        protected virtual int CalculateChildren()
        {
            if (_children.Count == 0 || _children.All(c => c.Object.Progress == 0)) return 0;
            // Returned directly so that truncating the float sum cannot leave a finished task at
            // 99.
            if (_children.All(c => c.Object.Progress == 100)) return 100;
            // For example, a child with factor 1 at 100 and one with factor 3 at 50, at 25 per
            // unit, give 25 + 37.5, truncated to 62.
            return (int)_children.Sum(c => c.Object.Progress * (c.Factor * (_percentFactor / 100f)));
        }

        /// <summary>
        /// Setter for MaxSteps
        /// </summary>
        /// <param name="value">the new max steps</param>
        protected virtual void OnSetMaxSteps(int value)
        {
            // Zero passes through even when unchanged and is stored as 1, which keeps the step
            // divisor nonzero.
            if (value == _maxSteps && value != 0) return;

            if (!IsCanIncrement)
                throw new NotSupportedException("Can't set MaxSteps because using child elements");
            if (IsInProgress) throw new NotSupportedException("Can't change MaxSteps when the process started");

            _maxSteps = value == 0 ? 1 : value;
        }

        /// <summary>
        /// Force-end the progress
        /// </summary>
        protected void End()
        {
            if (_progressStep == _maxSteps) return;
            _progressStep = MaxSteps;
            // With children, the parent's percentage follows from their ProgressChanged events.
            // Only children of type ProgressObject are ended.
            if (Children?.Any() == true)
            {
                foreach (var child in Children)
                {
                    (child.Object as ProgressObject)?.End();
                }
            }
            else
            {
                Progress = CalculateProgress();
            }
        }
    }
}
