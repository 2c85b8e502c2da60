/*
 * Defines a BaseProject subclass that adds only the ".xmd" extension constant and passes the
 * manager and file path to the base constructor.
 */
using QUARONEX.LibViewer.Helpers;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Xml;


namespace QUARONEX.LibViewer.Project
{
    public class DiagramProject : BaseProject
    {

        public const string Extension = ".xmd";


        public DiagramProject(MapViewerManager main, string filepath) :
            base(main, filepath)
        {
           
        }
        
        

    }
}
