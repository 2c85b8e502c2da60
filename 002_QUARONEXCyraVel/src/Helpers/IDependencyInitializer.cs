using System.Security;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Directories;
using QUARONEX.LibGo.IO;


namespace QUARONEX.CyraVel.Helpers
{
   public interface IDependencyInitializer
   {

      /// <summary>
      /// Must run before the layer sources are requested.
      /// </summary>
      void InitDependencies(string userFolderPath);
      string GetOpenLayerSources();

   }

}
