/*
 * Shorthand setters for an IProgressBar's style, progress and status text.
 */
using System;

namespace QUARONEX.LibGo.Helpers
{
    public static class ProgressBarExtensions
    {
        [System.ComponentModel.Localizable(true)]
        public static void SetStyle(this IProgressBar progressBar, ProgressStyle style, string? text = null)
        {
            progressBar.ProgressStyle = style;
            // A null or empty text keeps the current status, whereas SetStatus assigns even null.
            if (!string.IsNullOrEmpty(text))
            {
                progressBar.Status = text;
            }
        }

        public static void SetProgress(this IProgressBar progressBar, double progress)
        {
            progressBar.Progress = progress;
        }

        public static void SetProgress(this IProgressBar progressBar, float progress)
        {
            progressBar.Progress = progress;
        }
        [System.ComponentModel.Localizable(true)]
        public static void SetStatus(this IProgressBar progressBar, string? status)
        {
            progressBar.Status = status;
        }
    }
}
