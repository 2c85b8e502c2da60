/*
 * Turns raw sensor rasters into top-of-atmosphere reflectance rasters. LoadPhotoList validates
 * feature table rows and pairs each raster file with sensor band calibration loaded from an XML
 * file named after the sensor. ProcessPhotos writes each image to its own output file through
 * ProcessPhoto, which picks a generic instantiation for the output pixel type. processPhoto then
 * converts each pixel with gain, bias, solar irradiance and the cosine of the solar zenith. The
 * last three methods are standalone forms of the same formulas, for coefficient conversion,
 * radiance and reflectance.
 */
namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
    using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
    using QUARONEX.LibGo.Data.Feature;
    using QUARONEX.LibGo.Helpers;
    using NumericConverters = QUARONEX.LibGo.Helpers.NumericConverters;
    using QUARONEX.LibGo.Indices;
    using QUARONEX.LibGo.Raster;
    using System;
    using System.Collections.Generic;
    using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Linq;
    using System.Numerics;
    public static class ToaProcessing
    {
        /// <summary>
        /// Looks the column up by both name and type, so a column with the right name but another
        /// type also counts as missing and logs a warning.
        /// </summary>
        private static bool TryGetRequiredColumn(ProcessInfo processInfo, FeatureTable featureTable, string columnName, Type columnType, out DataColumn column)
        {
            column = featureTable.FindColumn(columnName, columnType);
            if (column == null)
            {
                processInfo.LogWarning($"Required Column '{columnName}' of type '{columnType.Name}' is missing.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A null cell yields default(T) plus a warning, and false tells the caller to skip the
        /// row.
        /// </summary>
        private static bool TryGetRequiredValue<T>(ProcessInfo processInfo, FeatureRow featureRow, DataColumn column, out T value)
        {
            if (!featureRow.IsNull(column))
            {
                value = featureRow.Field<T>(column);
                return true;
            }
            value = default(T);
            processInfo.LogWarning($"{featureRow}: {column.ColumnName} is not defined.");
            return false;
        }

        /// <summary>
        /// Returns an empty list when any of the four required columns is missing, and leaves out
        /// individual rows that fail any check, logging why.
        /// </summary>
        public static List<SensorImage> LoadPhotoList(ProcessInfo processInfo, FeatureTable featureTable, IEnumerable<FeatureRow> features, string rasterFolder)
        {
            List<SensorImage> list = new List<SensorImage>();
            bool valid = true;
            // The non-short-circuit &= runs every lookup, so every missing column is logged, not
            // only the first.
            valid &= TryGetRequiredColumn(processInfo, featureTable, "FileName", typeof(string), out var fileNameColumn);
            valid &= TryGetRequiredColumn(processInfo, featureTable, "Sensor", typeof(string), out var sensorColumn);
            valid &= TryGetRequiredColumn(processInfo, featureTable, "SunEl", typeof(double), out var sunElevationColumn);
            valid &= TryGetRequiredColumn(processInfo, featureTable, "BandCount", typeof(int), out var bandCountColumn);
            if (valid)
            {
                foreach (FeatureRow feature in features)
                {
                    // valid is reset for each row so that one bad row does not suppress the rows
                    // after it.
                    valid = true;
                    valid &= TryGetRequiredValue<string>(processInfo, feature, fileNameColumn, out var fileName);
                    valid &= TryGetRequiredValue<string>(processInfo, feature, sensorColumn, out var sensorName);
                    valid &= TryGetRequiredValue<double>(processInfo, feature, sunElevationColumn, out var sunElevation);
                    valid &= TryGetRequiredValue<int>(processInfo, feature, bandCountColumn, out var bandCount);
                    if (!valid)
                    {
                        continue;
                    }
                    SensorInfo sensorInfo;
                    try
                    {
                        // Any failure to load the sensor XML skips the row instead of aborting the
                        // whole list.
                        sensorInfo = SensorInfo.FromFile(Path.Combine(MiscHelpers.ProgramFolder, "Extensions", "ObvenorToolbox", "SensorInfo", sensorName + ".xml"));
                    }
                    catch
                    {
                        processInfo.LogWarning($"{feature}: Could not load sensor info for {sensorName}.");
                        continue;
                    }
                    if (sensorInfo.SensorBandInfos.Length != bandCount)
                    {
                        processInfo.LogWarning($"{feature}: BandCount specified in MetaData does not match BandCount specified in SensorInfo.");
                        continue;
                    }
                    // Relative file names are resolved against rasterFolder; rooted paths are used
                    // as given.
                    string filePath = fileName;
                    if (!Path.IsPathRooted(filePath))
                    {
                        filePath = Path.Combine(rasterFolder, fileName);
                    }
                    if (!File.Exists(filePath))
                    {
                        processInfo.LogWarning($"{feature}: Raster '{filePath}' does not exist.");
                        continue;
                    }
                    // Converts sun elevation in degrees to zenith in radians: elevation 60 gives
                    // 30°, about 0.5236 rad. Only a NaN elevation makes it NaN, and the warning
                    // text for that case names SolarIR.
                    double solarZenit = (90.0 - sunElevation) * Math.PI / 180.0;
                    if (double.IsNaN(solarZenit))
                    {
                        processInfo.LogWarning($"{feature}: SolarIR not defined.");
                        valid = false;
                    }
                    // The band loop still runs after an invalid zenith, so all band problems are
                    // logged together before the row is dropped.
                    for (int i = 0; i < bandCount; i++)
                    {
                        SensorBandInfo sensorBandInfo = sensorInfo.SensorBandInfos[i];
                        // Optional per-band columns are numbered from 1 (Gain_1, Bias_1 for band
                        // index 0) and are read only if they exist as double columns and hold a
                        // non-null value.
                        string gainColumnName = "Gain_" + (i + 1);
                        if (featureTable.FindColumn(gainColumnName, typeof(double)) != null && !feature.IsNull(gainColumnName))
                        {
                            sensorBandInfo.Gain = (double)feature[gainColumnName];
                        }
                        string biasColumnName = "Bias_" + (i + 1);
                        if (featureTable.FindColumn(biasColumnName, typeof(double)) != null && !feature.IsNull(biasColumnName))
                        {
                            sensorBandInfo.Bias = (double)feature[biasColumnName];
                        }
                        // A NaN gain, bias or solar irradiance marks the row invalid but does not
                        // stop the loop over the remaining bands.
                        if (double.IsNaN(sensorBandInfo.Gain))
                        {
                            processInfo.LogWarning($"{feature}: Gain not defined.");
                            valid = false;
                        }
                        if (double.IsNaN(sensorBandInfo.Bias))
                        {
                            processInfo.LogWarning($"{feature}: Bias not defined.");
                            valid = false;
                        }
                        if (double.IsNaN(sensorBandInfo.SolarIR))
                        {
                            processInfo.LogWarning($"{feature}: SolarIR not defined.");
                            valid = false;
                        }
                    }
                    if (valid)
                    {
                        // The name without extension is later combined with "_toa.tif" to form the
                        // output file name.
                        list.Add(new SensorImage(Path.GetFileNameWithoutExtension(fileName), filePath, solarZenit, sensorInfo));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Creates the output folder first, then handles images one at a time; an exception for one
        /// image is logged and the rest still run.
        /// </summary>
        public static void ProcessPhotos(ProcessInfo processInfo, List<SensorImage> photoList, string outputFolder, RasterPixelType outputPixelType, double outputScaleFactor, double? outputNoDataValue, RasterCreationOptions creationOptions)
        {
            FileHelpers.CreateDirectory(outputFolder);
            using (IProgressBar progressBar = processInfo.Pbc?.Create("Processing Photos...", ProgressStyle.Continuous))
            {
                int processedCount = 0;
                foreach (SensorImage photo in photoList)
                {
                    try
                    {
                        // Example: photo name "scene1" produces "scene1_toa.tif" inside
                        // outputFolder.
                        string outputPath = Path.Combine(outputFolder, photo.Name + "_toa.tif");
                        ProcessPhoto(processInfo, photo, outputPath, outputPixelType, outputScaleFactor, outputNoDataValue, creationOptions);
                    }
                    catch (Exception e)
                    {
                        processInfo.LogWarning(e, "Error processing '" + photo.Name + "'");
                    }
                    if (progressBar != null)
                    {
                        processedCount++;
                        // Progress is the fraction of images done, e.g. 3 of 4 gives 0.75;
                        // cancellation is checked after each image, including a failed one.
                        progressBar.SetProgress((double)processedCount / photoList.Count);
                    }
                    if (processInfo.Canceled)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The input opens read-only and is disposed by the using block. On cancellation the
        /// partial output is discarded and its files deleted; otherwise the output raster is
        /// disposed here, since the inner overload returns it open.
        /// </summary>
        public static void ProcessPhoto(ProcessInfo processInfo, SensorImage photo, string outputPath, RasterPixelType outputPixelType, double outputScaleFactor, double? outputNoDataValue, RasterCreationOptions creationOptions)
        {
            using (DataRaster dataRaster = RasterCreator.OpenRasterFromFile(photo.FilePath, edit: false))
            {
                DataRaster outputRaster = ProcessPhoto(processInfo, dataRaster, photo.SolarZenit, photo.SensorInfo, outputPath, outputPixelType, outputScaleFactor, outputNoDataValue, creationOptions);
                if (processInfo.Canceled)
                {
                    outputRaster.Discard();
                    FS.DeleteRasterFiles(outputPath);
                    return;
                }
                outputRaster.Dispose();
            }
        }

        public static DataRaster ProcessPhoto(ProcessInfo processInfo, DataRaster inputRaster, double solarZenit, SensorInfo sensorInfo, string outputPath, RasterPixelType outputPixelType, double outputScaleFactor, double? outputNoDataValue, RasterCreationOptions creationOptions)
        {
            // The last two arguments, the pixel type and the cached band-data type for
            // outputPixelType, select the generic instantiation of processPhoto that Generics.Call
            // runs.
            return (DataRaster)Generics.Call(processPhoto<NumericConverters.DummyNumber, DummyBandData<NumericConverters.DummyNumber>>, processInfo, inputRaster, solarZenit, sensorInfo, outputPath, outputPixelType, outputScaleFactor, outputNoDataValue, creationOptions, RasterInformation.GetPixelType(outputPixelType), BandDataHelper.GetBandDataType(outputPixelType, BandDataMode.Cached));
        }

        /// <summary>
        /// Returns the output raster still open; the caller decides whether to keep or discard it,
        /// which matters when cancellation leaves it partly written.
        /// </summary>
        private static DataRaster processPhoto<TPixelType, TBandData>(ProcessInfo processInfo, DataRaster inputRaster, double solarZenit, SensorInfo sensorInfo, string outputPath, RasterPixelType outputPixelType, double outputScaleFactor, double? outputNoDataValue, RasterCreationOptions creationOptions) where TPixelType : unmanaged, IBinaryNumber<TPixelType> where TBandData : struct, IBandData<TPixelType>
        {
            using (IProgressBar progressBar = processInfo.Pbc?.Create("Processing " + inputRaster.Name + "...", ProgressStyle.Continuous))
            {
                // A band count that differs from the sensor definition throws; ProcessPhotos
                // catches and logs it.
                if (inputRaster.BandCount != sensorInfo.SensorBandInfos.Length)
                {
                    throw new Exception("Raster BandCount does not match MetaData BandCount");
                }
                // Earth-sun distance is fixed at 1, so its square drops out of the reflectance
                // factor.
                double earthSunDistance = 1.0;
                processInfo.LogInfo(string.Format(CultureInfo.InvariantCulture, "Processing '{0}': Sensor={1}; ScaleFactor={2}; EarthSunDist={3}; SolarZenit={4}", inputRaster.NameOrPath, sensorInfo.Name, outputScaleFactor, earthSunDistance, solarZenit));
                for (int i = 0; i < inputRaster.BandCount; i++)
                {
                    SensorBandInfo sensorBandInfo = sensorInfo.SensorBandInfos[i];
                    processInfo.LogInfo(string.Format(CultureInfo.InvariantCulture, "Band '{0}': Type={1}; WaveLength={2}; SolarIR={3}; Bias={4}; Gain={5}", i + 1, sensorBandInfo.Type, sensorBandInfo.Wavelength, sensorBandInfo.SolarIR, sensorBandInfo.Bias, sensorBandInfo.Gain));
                }
                // The output copies the input's size, band count, origin, cell size and spatial
                // reference; only pixel type and no-data value come from the caller.
                RasterInformation rasterInfo = new RasterInformation(inputRaster.Width, inputRaster.Height, outputPixelType, outputNoDataValue, inputRaster.BandCount, inputRaster.Origin, inputRaster.CellSize, inputRaster.SpatRef);
                DataRaster<TPixelType, TBandData> dataRaster = RasterCreator.CreateRaster<TPixelType, TBandData>(outputPath, rasterInfo, creationOptions);
                BandPixels<TPixelType, TBandData>[] outPut = new BandPixels<TPixelType, TBandData>[dataRaster.BandCount];
                IBandPixels[] input = new IBandPixels[outPut.Length];
                using Disposer disposer = new Disposer();
                for (int j = 0; j < outPut.Length; j++)
                {
                    // Input and output pixel accessors are registered with the disposer, so they
                    // are released when processPhoto returns.
                    outPut[j] = disposer.Register(dataRaster[j].GetPixels());
                    input[j] = disposer.Register(inputRaster[j].GetPixels());
                }
                double zenit = solarZenit;
                IndexExtentParts parts = IndexExtentParts.GetParts(dataRaster.getFullIndexExtent(), 2048, processInfo.WorkerThreadCount);
                long partCount = parts.GetPartCount();
                long processedParts = 0L;
                double noDataValue = inputRaster.DoubleNoDataValue;
                foreach (IndexExtent item in parts.EnumerateParts())
                {
                    IndexExtent ie = item;
                    for (int k = 0; k < outPut.Length; k++)
                    {
                        SensorBandInfo sensorBandInfo2 = sensorInfo.SensorBandInfos[k];
                        IBandPixels inputPixels = input[k];
                        BandPixels<TPixelType, TBandData> outputPixels = outPut[k];
                        double gain = sensorBandInfo2.Gain;
                        double bias = sensorBandInfo2.Bias;
                        // Per-band reflectance factor π·d²/(ESUN·cos θ)·scale: SolarIR 1500,
                        // zenith 0.5236 (cos 0.866) and scale 10000 give about 24.18.
                        double reflectanceFactor = earthSunDistance * earthSunDistance * Math.PI / (sensorBandInfo2.SolarIR * Math.Cos(zenit)) * outputScaleFactor;
                        for (int l = ie.Start.Y; l <= ie.End.Y; l++)
                        {
                            for (int m = ie.Start.X; m <= ie.End.X; m++)
                            {
                                double value = inputPixels.GetDouble(m, l);
                                // Zero and input no-data pixels are skipped, so those output cells
                                // are never written by this loop.
                                if (value != 0.0 && value != noDataValue)
                                {
                                    // Radiance is DN·gain + bias, then multiplied by the factor:
                                    // DN 100, gain 0.5, bias -2 give 48 × 24.18 ≈ 1160.8, clamped
                                    // to the range of the output pixel type.
                                    outputPixels.SetDoubleClamped(m, l, (value * gain + bias) * reflectanceFactor);
                                }
                            }
                        }
                    }
                    if (progressBar != null)
                    {
                        processedParts++;
                        progressBar.SetProgress((double)processedParts / partCount);
                    }
                    // Cancellation is checked after each part, leaving later parts unwritten.
                    if (processInfo.Canceled)
                    {
                        break;
                    }
                }
                return dataRaster;
            }
        }
        /// <summary>
        /// Scales the offset and gain arrays in place, and c0 and c1 end up as those same arrays,
        /// so the arrays allocated first are never returned. In the "sp4", "sp5" and "LANDSAT_8"
        /// branches offset needs at least gain.Length entries or indexing throws.
        /// </summary>
        public static void UnitConvertToC0C1(string type, double[] offset, double[] gain, out double[] c0, out double[] c1)
        {
            c0 = new double[gain.Length];
            c1 = new double[gain.Length];
            switch (type)
            {
                // Example: gain 2 becomes 0.05 and offset 5 becomes 0.5.
                case "sp4":
                case "sp5":
                    {
                        for (int j = 0; j < gain.Length; j++)
                        {
                            // For "sp4"/"sp5" gain becomes 0.1 divided by the value and offset is
                            // scaled by 0.1; a zero gain entry gives infinity.
                            gain[j] = 0.1 / gain[j];
                            offset[j] = offset[j] * 0.1;
                        }

                        c0 = offset;
                        c1 = gain;

                        break;
                    }
                // Both coefficients are multiplied by 0.1: gain 2 becomes 0.2 and offset 5 becomes
                // 0.5.
                case "LANDSAT_8":
                    {
                        for (int i = 0; i < gain.Length; i++)
                        {
                            gain[i] = gain[i] * 0.1;
                            offset[i] = offset[i] * 0.1;
                        }

                        c0 = offset;
                        c1 = gain;

                        break;
                    }
                // Any other type returns the input arrays unchanged.
                default:
                    c0 = offset;
                    c1 = gain;
                    break;
            }
        }
        /// <summary>
        /// theta is in radians because it goes to Math.Cos. Example: L 100, dEs 1, Esun 1500 and
        /// theta 0 give 100π/1500 ≈ 0.2094.
        /// </summary>
        public static double ConversionToSpectralReflectance(double L, double dEs, double Esun, double theta)
        {
            return (L * dEs * dEs * Math.PI) / (Esun * Math.Cos(theta));
        }
        /// <summary>
        /// Takes c0 and c1 as produced by UnitConvertToC0C1: DN 200, c1 0.05 and c0 0.5 give 10.5.
        /// </summary>
        public static double ConvertDNsToRadiance(double DN, double c0, double c1)
        {
            return (DN * c1) + c0;
        }

    }
}
