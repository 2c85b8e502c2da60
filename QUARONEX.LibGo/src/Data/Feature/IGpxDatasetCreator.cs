/*
 * Writes waypoints, tracks and routes, any of which may be null, to a new GPX file in the given
 * spatial reference, and carries an int priority.
 */
using QUARONEX.LibGo.CoordinateSystems;
using System.Collections.Generic;


#nullable enable
namespace QUARONEX.LibGo.Data.Feature {

	public interface IGpxDatasetCreator {
		int Priority {
			get;
		}

		void CreateNewGpxDataset(string filePath, ISpatRef destSpatRef, IEnumerable<FeatureRow>? waypoints, IEnumerable<FeatureRow>? tracks, IEnumerable<FeatureRow>? routes);
	}

}
