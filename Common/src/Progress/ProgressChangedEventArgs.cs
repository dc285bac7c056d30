/*
 * Carries the new progress value for ProgressChanged; the parameterless constructor leaves
 * Progress at 0.
 */
namespace Common.Progress
{
    using System;

    public class ProgressChangedEventArgs : EventArgs
    {
        public int Progress { get; }

        public ProgressChangedEventArgs()
        {
        }

        public ProgressChangedEventArgs(int value)
        {
            this.Progress = value;
        }
    }
}
