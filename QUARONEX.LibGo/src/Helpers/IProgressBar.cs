using System.ComponentModel;

namespace QUARONEX.LibGo.Helpers;

public interface IProgressBar : IDisposable
{
    /// <summary>
    /// text being shown while processing, if localized than state the 
    /// resource class in the constructor
    /// </summary>
    [Localizable(true)]
    string Status { set; get; }

    ProgressStyle ProgressStyle { get; set; }
    /// <summary>
    /// old usage: set the progress in percent
    /// </summary>
    /// <param name="progress"></param>
    void IncrementProgress(double progress);
    
    /// <summary>
    /// Current progress value.
    /// </summary>
    double Progress { get; set; }
}
