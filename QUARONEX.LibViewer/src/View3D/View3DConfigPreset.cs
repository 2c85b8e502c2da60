using System.IO;
using System.Xml.Serialization;

namespace QUARONEX.LibViewer.View3D
{
    /// <summary>
    /// Hardware preset of the 3D viewer settings, stored as an XML file per graphics adapter. A
    /// value of -1 (or any value the form does not accept) means "not given by the preset".
    /// </summary>
    public sealed class View3DConfigPreset
    {
        public int PerformanceScore = -1;
        public float OvrPixelDensity = -1;
        /// <summary>1 = use mip maps, 0 = don't, -1 = not given.</summary>
        public int OvrUseMipMaps = -1;
        public int MaxGraphicsCacheMBx86 = -1;
        public int MaxGraphicsCacheMBx64 = -1;
        public int MultiSample = -1;
        public int ShadowMapQuality = -1;

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(View3DConfigPreset));

        public static View3DConfigPreset LoadFromFile(string fileName)
        {
            using var stream = File.OpenRead(fileName);
            return (View3DConfigPreset)serializer.Deserialize(stream);
        }

        public void SaveToFile(string fileName)
        {
            using var stream = File.Create(fileName);
            serializer.Serialize(stream, this);
        }
    }
}
