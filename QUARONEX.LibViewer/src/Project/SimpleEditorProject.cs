/*
 * Defines a BaseProject subclass that adds only the ".xme" extension constant and passes the
 * manager and file path to the base constructor.
 */
using System.Drawing.Drawing2D;

using QUARONEX.LibViewer.Helpers;

using QUARONEX.LibGo;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Xml;


namespace QUARONEX.LibViewer.Project
{
    public class SimpleEditorProject : BaseProject
    {

        public const string Extension = ".xme";


        public SimpleEditorProject(MapViewerManager main, string filepath) :
            base(main, filepath)
        {

        }



    }
}
