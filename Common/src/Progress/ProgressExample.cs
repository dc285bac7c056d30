/*
 * Builds a progress tree. Main gets children A (factor 2) and B (factor 1), and A splits into A0
 * and A1. Each leaf is advanced by incrementers whose disposal ends that step set, and the using
 * on Main ends the root once both branches finish.
 */
namespace Common.Progress
{
    internal class ProgressExample
    {
        public void Main()
        {
            using (ProgressObject main = new ProgressObject("Main progress"))
            {
                ProgressObject progressA = main.AddChild(2, "A progress");
                ProgressObject progressB = main.AddChild();

                this.MethodA(progressA);

                this.MethodB(progressB);
            }
        }

        private void MethodA(ProgressObject progress)
        {
            ProgressObject progressA0 = progress.AddChild();
            ProgressObject progressA1 = progress.AddChild();

            this.MethodA0(progressA0);
            this.MethodA1(progressA1);
        }

        private void MethodA0(ProgressObject progress)
        {
            this.IncrementAllSteps(progress, 5);
        }

        private void MethodA1(ProgressObject progress)
        {
            this.IncrementAllSteps(progress, 5);
            // A second GetIncrementer on the same object sets MaxSteps to 5 again, so A1 runs two
            // rounds of five steps each.
            this.IncrementAllSteps(progress, 5);
        }

        private void MethodB(ProgressObject progress)
        {
            this.IncrementAllSteps(progress, 5);
            this.IncrementAllSteps(progress, 5);
        }

        private void IncrementAllSteps(ProgressObject progress, int stepsCount)
        {
            // Leaving this using disposes the incrementer, which calls End on the progress object.
            using (IProgressIncrementer incrementer = progress.GetIncrementer(stepsCount))
            {
                for (int i = 0; i < stepsCount; i++)
                {
                    incrementer.Increment();
                }
            }
        }
    }
}
