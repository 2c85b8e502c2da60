/*
 * Creates, opens for reading and deletes large objects identified by uint ids.
 */
using System.IO;


#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {

	public interface ILargeObjectManager {
		Stream Create(out uint loid);

		Stream OpenRead(uint loid);

		void Delete(uint loid);
	}

}
