/*
 * Checks how ProgressObject reports. Steps counted by an incrementer become whole percentages,
 * weighted children combine into the parent's value, and one node cannot take both steps and
 * children. The last test creates the non-public ProgressExample by reflection and runs its Main.
 */
using System;
using System.Collections.Generic;
using Common.Progress;
using Xunit;

namespace Common.Tests
{
    public class ProgressTests
    {
        [Fact]
        public void StepsBecomePercentagesAndDisposingTheIncrementerEnds()
        {
            var progress = new ProgressObject("steps");
            var reported = new List<int>();
            progress.ProgressChanged += (s, e) => reported.Add(e.Progress);

            // With 3 steps, two increments report 33 and 66. Disposing the incrementer ends the
            // object at 100, and a later incrementer on the finished object adds no report.
            using (var incrementer = progress.GetIncrementer(3))
            {
                incrementer.Increment();
                incrementer.Increment();
            }
            progress.GetIncrementer(3).Increment();

            Assert.Equal(new[] { 33, 66, 100 }, reported);
        }

        [Fact]
        public void WeightedChildrenMakeTheParentsPercentage()
        {
            var parent = new ProgressObject();
            var children = parent.AddChildren(1, 3);
            Assert.False(parent.IsCanIncrement);

            // The weights are 1 and 3. Ending the first child gives 1/4 = 25; half of the second
            // adds 3/4 × 50 = 37.5, so 62.5 is reported as 62.
            children[0].End();
            Assert.Equal(25, parent.Progress);
            children[1].GetIncrementer(2).Increment();
            Assert.Equal(62, parent.Progress);
            parent.End();
            Assert.Equal(100, parent.Progress);
        }

        [Fact]
        public void ChildrenAndStepsDoNotMix()
        {
            var parent = new ProgressObject();
            var incrementer = parent.GetIncrementer(5);
            var child = parent.AddChild(2, "child");

            // Assert.Throws matches the exact type, so AddChild here must throw a plain Exception
            // and not a subclass.
            Assert.Throws<NotSupportedException>(() => incrementer.Increment());
            Assert.Throws<NotSupportedException>(() => parent.GetIncrementer(4));
            child.GetIncrementer(2).Increment();
            Assert.Throws<Exception>(() => parent.AddChild());
            Assert.Throws<ArgumentOutOfRangeException>(() => new ProgressObject().AddChildren(0));
        }

        [Fact]
        public void ExampleRunsThrough()
        {
            var example = Activator.CreateInstance(typeof(ProgressObject).Assembly.GetType("Common.Progress.ProgressExample"), true);
            example.GetType().GetMethod("Main").Invoke(example, null);
        }
    }
}
