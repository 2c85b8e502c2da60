using System.ComponentModel;
using System.Xml.Serialization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    /// <summary>
    /// The tiles.xml index of a tiled model, read with XmlSerializer: an optional georeference and
    /// the root folder of the tile tree.
    /// </summary>
    [XmlRoot("tiles")]
    public class TilesXml
    {
        public TilesXmlGeoreference georeference;
        public TilesXmlFolder folder;
    }

    /// <summary>
    /// Where the model's origin lies: x, y, z in spatialReference (WKT; none for an unreferenced
    /// model). computeNeighbors (default true) makes the loader link each tile to its level's
    /// neighbours, as in the Cesium tileset's georeference.
    /// </summary>
    public class TilesXmlGeoreference
    {
        public string spatialReference;
        public double x;
        public double y;
        public double z;

        [XmlElement("computeNeighbors")]
        [DefaultValue(true)]
        public bool ComputeNeighbors = true;

        public DPoint GetPosition()
        {
            ISpatRef spatRef = string.IsNullOrEmpty(spatialReference) ? null : SpatRefHelpers.CreateFromWkt(spatialReference, true);
            return new DPoint(new DVector3(x, y, z), spatRef);
        }
    }

    /// <summary>
    /// One tile: its mesh (a path, or for a stored tiled model the offset of its data), its extent,
    /// its resolution and its finer sub tiles.
    /// </summary>
    public class TilesXmlFolder
    {
        public TilesXmlModel model;
        public TilesXmlExtent extent;
        public float resolution;

        [XmlElement("folder")]
        public TilesXmlFolder[] folder;
    }

    public class TilesXmlModel
    {
        public string mesh;
    }

    public class TilesXmlExtent
    {
        public double xmin, ymin, zmin, xmax, ymax, zmax;

        [XmlIgnore]
        public DBoundingBox BoundingBox => new DBoundingBox(new DVector3(xmin, ymin, zmin), new DVector3(xmax, ymax, zmax));
    }
}
