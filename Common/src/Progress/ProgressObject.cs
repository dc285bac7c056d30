/*
 * Named node in a progress tree. It adds weighted children through the inherited AddChild and
 * hands out incrementers that advance the node and end it when disposed.
 */
namespace Common.Progress
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ProgressObject : BaseProgressObject, IDisposable
    {
        public new bool IsCanIncrement => base.IsCanIncrement;

        public string Name { get; set; }

        public ProgressObject(string name = null)
        {
            this.Name = name;
        }

        public ProgressObject AddChild(int factor = 1, string name = null)
        {
            var child = new ProgressObject(name);

            this.AddChild(child, factor);

            return child;
        }

        public IList<ProgressObject> AddChildren(params int[] factors)
        {
            // Each factor yields one unnamed child, in argument order; passing no factors returns
            // an empty list.
            return factors.Select(f => this.AddChild(f)).ToList();
        }

        public IProgressIncrementer GetIncrementer(int max)
        {
            // Each call overwrites MaxSteps with the new step count.
            this.MaxSteps = max;

            var incrementer = new ProgressIncrementer();

            incrementer.Incremented += (sender, args) => this.Increment();
            incrementer.Disposed += (sender, args) => this.End();

            return incrementer;
        }

        public new void End()
        {
            base.End();
        }

        /// <summary>
        /// The class lists IDisposable itself, so a using block binds to this method, which only
        /// calls End.
        /// </summary>
        public void Dispose()
        {
            this.End();
        }
    }
}
