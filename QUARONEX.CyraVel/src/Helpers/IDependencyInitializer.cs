/*
 * Contract for setting up dependencies under a user folder and returning the open layer sources as
 * one string.
 */
using System.Security;


namespace QUARONEX.CyraVel.Helpers
{
   public interface IDependencyInitializer
   {

      void InitDependencies(string userFolderPath);
      string GetOpenLayerSources();

   }

}
