/*
 * Forwards progress and status updates to callbacks the caller supplies, so worker code can report
 * to a GUI without touching its controls. Each method checks its callback for null and does
 * nothing when none was given.
 */
using System;
using System.Windows.Forms;

namespace Common
{
    public class GuiResponse
    {
        protected InitProgressCallback InitMaximumProgress;
        protected ProgressCallback Progress;
        protected ProgressStyleCallback ProgressStyle;
        protected StatusTextCallback StatusText;

        /// <summary>
        /// Leaves the progress-style callback null, so SetProgressStyle does nothing for objects
        /// built this way.
        /// </summary>
        public GuiResponse(InitProgressCallback initMaximumProgress, ProgressCallback progress,
                           StatusTextCallback statusText) : this(initMaximumProgress, progress, null, statusText)
        {
        }

        public GuiResponse(InitProgressCallback initMaximumProgress, ProgressCallback progress,
                           ProgressStyleCallback progressStyle, StatusTextCallback statusText)
        {
            InitMaximumProgress = initMaximumProgress;
            Progress = progress;
            ProgressStyle = progressStyle;

            StatusText = statusText;
        }

        public void InitProgress(int maximum)
        {
            if (InitMaximumProgress != null)
            {
                InitMaximumProgress(maximum);
            }
        }

        public void SetProgressStyle(ProgressBarStyle style)
        {
            if (ProgressStyle != null)
            {
                // BeginInvoke runs the style callback asynchronously and returns at once, unlike
                // the other methods, which call their callbacks synchronously on the caller's
                // thread.
                ProgressStyle.BeginInvoke(style, null, null);
            }
        }

        public void SetProgress()
        {
            if (Progress != null)
            {
                Progress();
            }
        }

        public void SetStatusText(string text)
        {
            if (StatusText != null)
            {
                StatusText(text);
            }
        }
    }
}
