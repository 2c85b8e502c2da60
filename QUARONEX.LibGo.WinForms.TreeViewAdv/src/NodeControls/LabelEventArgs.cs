using System;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls
{
    /// <summary>
    /// A label edited by the user; Subject is the model node that was edited.
    /// </summary>
    public class LabelEventArgs : EventArgs
    {
        public LabelEventArgs(object subject, string oldLabel, string newLabel)
        {
            Subject = subject;
            OldLabel = oldLabel;
            NewLabel = newLabel;
        }

        public object Subject { get; }

        public string OldLabel { get; }

        public string NewLabel { get; }
    }
}
