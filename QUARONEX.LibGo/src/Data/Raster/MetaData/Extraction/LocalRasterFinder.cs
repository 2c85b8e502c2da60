using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
    /// <summary>
    /// Implements a metadata seeker that scans a local directory for raster files and extracts the metadata.
    /// </summary>
    public partial class LocalRasterFinder : RasterFinderBase
    {
        /// <summary>
        /// Extracts the raster metadata from raster file by using the given metadata configuration.
        /// </summary>
        /// <param name="processInfo">The process info.</param>
        /// <param name="loadingInfo">The metadata loading info.</param>
        /// <param name="configuration">The extract meta data configuration.</param>
        /// <param name="rasterFile">The raster file.</param>
        /// <param name="downloadUrl">Optional download URL</param>
        /// <returns></returns>
        public static SimpleMetaData? ExtractMetadata(ProcessInfo processInfo, MetadataLoadingInfo loadingInfo, ExtractMetaDataConfiguration? configuration, string rasterFile, string? downloadUrl = null)
        {
            // The reader is built per call, so no state is shared between raster files.
            var reader = new MetadataReader(loadingInfo);

            SimpleMetaData? metadata = null;
            try
            {
                // Checking before the read lets a cancelled process stop without opening the
                // metadata files.
                processInfo.ThrowIfCancellationRequested();
                metadata = reader.ReadMetaData(processInfo, configuration, rasterFile);
            }
            catch (OperationCanceledException)
            {
                // Cancellation must reach the caller; the general handler below would otherwise
                // swallow it and continue.
                throw; // rethrow
            }
            catch (Exception ex)
            {
                // Any other failure is only logged and null is returned, so one bad file never
                // aborts a scan.
                processInfo.LogWarning(ex);
            }

            return metadata;
        }

        /// <inheritdoc />
        public override IEnumerable<SimpleMetaData> FindAndProcessRasters(ProcessInfo processInfo)
        {
            // To enable cancellation we store the given ProcessInfo in a member and check the cancellation request in the inner loop.
            ProcessInfo = processInfo;

            // A missing folder is a hard error, unlike per-file failures, which are only logged.
            if (!FS.DirectoryExists(RasterDir))
                throw new MetadataException("The search directory $" + (RasterDir ?? "(---)") + " does not exist!",
                                            ErrorType.FileNotFound);

            ProgressBar?.SetStyle(ProgressStyle.Marquee, ResLibGoDataStrings.Checking_folder_for_raster_files);
            // The enumeration is materialized so the count is known before the progress increment
            // is computed.
            var foundRasterFiles = FindRasterFilesInFolder(RasterDir).ToList();
            
            // With no files found the count is zero and the increment becomes infinity, but the
            // loop body then never runs, so it is never used.
            var progressIncrement = 1.0 / foundRasterFiles.Count;

            ProgressBar?.SetStyle(ProgressStyle.Continuous, ResLibGoDataStrings.Extracting_metadata);
            foreach (var file in foundRasterFiles)
            {
                SimpleMetaData? metadata = null;
                try
                {
                    // Progress advances only after a successful extraction, so failed files leave
                    // the bar short of full.
                    metadata = ExtractMetadata(file, null);
                    UpdateProgress(progressIncrement);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is rethrown so the iterator stops instead of logging and moving
                    // to the next file.
                    throw; // rethrow
                }
                catch (Exception ex)
                {
                    processInfo.LogWarning(ex);
                }

                // Files whose extraction returned null or failed are skipped rather than yielded.
                if (metadata != null)
                    yield return metadata;
            }
        }
    }
}
