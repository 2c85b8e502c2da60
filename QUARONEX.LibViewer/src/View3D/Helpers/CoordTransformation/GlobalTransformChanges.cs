using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.CoordTransformation
{
    /// <summary>
    /// What a new scene box or exaggeration changed in the global transform; the session moves its
    /// camera and rescales its content from it.
    /// </summary>
    public sealed class GlobalTransformChanges
    {
        public GlobalTransformChanges(bool loadedWorldBBoxChanged, in DVector3 oldScaleToLocal, in DVector3 newScaleToLocal)
        {
            LoadedWorldBBoxChanged = loadedWorldBBoxChanged;
            OldScaleToLocal = oldScaleToLocal;
            NewScaleToLocal = newScaleToLocal;
        }

        public bool LoadedWorldBBoxChanged { get; }

        public DVector3 OldScaleToLocal { get; }

        public DVector3 NewScaleToLocal { get; }

        public bool ScaleChanged => OldScaleToLocal != NewScaleToLocal;
    }
}
