/*
 * Holds the editable settings for a point symbol drawn from a 3D model file, adding the model path
 * to what the PointSymbol3DSettings base holds. The constructor copies the path from an existing
 * ModelPointSymbol3D and derives a display name from it. createPointSymbol builds a new
 * ModelPointSymbol3D from the inherited fields plus that path.
 */
using System.ComponentModel;
using System.Drawing.Design;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.WinForms.UITypeEditors;

namespace QUARONEX.LibGo.Drawing.Vector
{
    public class ModelPointSymbol3DSettings : PointSymbol3DSettings
    {
        /// <summary>
        /// A file dialog filter in "description|patterns" form, which the nested
        /// ModelFileSelectorTypeEditor returns.
        /// </summary>
        public static string ModelFileFilter = "3D Model|*.gltf;*.glb;*.dae;*.ply";

        public readonly string ModelName;

        private string modelFilePath;
        [Editor(typeof(ModelFileSelectorTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(FilePathConverter))]
        [PropGrid, Category("Symbology")]
        public string ModelFilePath
        {
            get => modelFilePath;
            set
            {
                if (modelFilePath != value)
                {
                    modelFilePath = value;
                    propertiesChanged();
                }
            }
        }

        public class ModelFileSelectorTypeEditor : FileSelectorTypeEditor
        {
            protected override string getFileFilter()
            {
                return ModelFileFilter;
            }
        }

        public ModelPointSymbol3DSettings(MultiPointSymbol3DSettings multiSymbolSettings, ModelPointSymbol3D pointSymbol) :
            base(multiSymbolSettings, pointSymbol)
        {
            modelFilePath = pointSymbol.ModelFilePath;
            // ModelName is set only here, so later ModelFilePath changes do not update ModelName
            // or SymbolName. A file named scene or model, in any case, is named after its folder
            // instead, e.g. ".../Tree/scene.gltf" gives "Tree".
            ModelName = System.IO.Path.GetFileNameWithoutExtension(modelFilePath);
            if ("scene".Equals(ModelName, System.StringComparison.InvariantCultureIgnoreCase) || "model".Equals(ModelName, System.StringComparison.InvariantCultureIgnoreCase))
                ModelName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(modelFilePath));
        }

        public override string SymbolName => "Model: " + ModelName;

        protected override PointSymbol3D createPointSymbol()
        {
            return ModelPointSymbol3D.Create(offset, stretch, rotation, scaleUnit, scaleMeter, sizeScene, sizePixel, minDistanceMeter, maxDistanceMeter, shading, castAndReceiveShadows, modelFilePath);
        }
    }
}
