/*
 * Declares creating a progress bar with a status text, using the continuous style by default.
 */
namespace QUARONEX.LibGo.Helpers;

public interface IProgressBarCreator
{
    IProgressBar Create(string status, ProgressStyle style = ProgressStyle.Continuous);
}
