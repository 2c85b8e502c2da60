using System;

namespace QUARONEX.LibViewer.View3D.Exceptions
{
    /// <summary>
    /// error in putting the application on the graphics card.
    /// </summary>
    public class HardwareException : Exception
    {
        /// <summary>
        /// Thrown for failures setting up the application on the graphics card.
        /// </summary>
        public HardwareException(string str) : base(str)
        {
        }
    }
}
