/*
 * Returns a weather value for a position and a time, and keeps a cache that can be cleared.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;


#nullable enable
namespace QUARONEX.LibGo.Data.Helpers {

	public interface IWeatherService {
		double GetWeather(ProcessInfo processInfo, DVector2 ddPos, DateTime dateTime);

		void ClearCache();
	}

}
