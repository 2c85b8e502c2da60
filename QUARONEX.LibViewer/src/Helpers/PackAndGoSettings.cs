/*
 * Collects the state for one pack-and-go export: the per-layer settings, where packed files,
 * directories and models ended up, and an optional binary container. SaveProject chooses the
 * target. A path ending in .cmp opens a container that stays open for the whole project save, so
 * every PackFile, PackFileTo, PackDataTo and GetFreeFileName call made meanwhile writes to it and
 * checks names in it. Any other path is treated as a folder on disk. The dictionaries deduplicate
 * by source path, so a source packed twice yields the same target. Password protection stores an
 * MD5 hash of a prefixed password and prompts again until an entered password matches it.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.View3D.Drawables.Components;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.Helpers {

    public class PackAndGoSettings : LayerExportImportSettings
    {
        /// <summary>
        /// Per-layer settings chosen for the export, keyed by layer. The caller supplies them, and
        /// GetPackAndGoLayerSettings reads them.
        /// </summary>
        private Dictionary<BaseLayer, PackAndGoLayerSettings> packAndGoLayerSettings;
        /// <summary>
        /// Non-null only inside the .cmp branch of SaveProject. While it is set, every pack method
        /// and GetFreeFileName work on the container instead of the disk.
        /// </summary>
        private SharedUsage<BinaryStorage> binStorageUsage;

        /// <summary>
        /// Maps a normalized source file path to the relative target that PackFile chose, so repeat
        /// requests reuse the first copy.
        /// </summary>
        private readonly Dictionary<string, string> packedFiles = new Dictionary<string, string>();
        /// <summary>
        /// Maps a full source directory path to the relative folder that
        /// DeterminePackedRelativePath reserved for it.
        /// </summary>
        private readonly Dictionary<string, string> packedDirectories = new Dictionary<string, string>();
        /// <summary>
        /// Maps a full model path to the path that the model's own Pack call returned.
        /// </summary>
        private Dictionary<string, string> packedModels = new Dictionary<string, string>();

        public PackAndGoSettings(ProcessInfo processInfo, MapViewerManager main, string folder, long splitSizeBytes, Dictionary<BaseLayer, PackAndGoLayerSettings> layersToBeExported)
            : base(main, folder, true, true, false)
        {
            ProcessInfo = processInfo;
            SplitSizeBytes = splitSizeBytes;
            packAndGoLayerSettings = layersToBeExported;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of a fixed prefix followed by the password, giving 16 bytes. The
        /// same password always yields the same bytes, which is what CheckProjectProtection
        /// compares against.
        /// </summary>
        public static byte[] GetProjectProtectionBytes(string password)
        {
            return MD5.HashData(Encoding.UTF8.GetBytes("Protection" + password));
        }

        /// <summary>
        /// Prompts repeatedly until the entered password hashes to projectProtectionBytes.
        /// Cancelling the dialog or entering nothing throws OperationCanceledException, so callers
        /// must treat that as the user aborting.
        /// </summary>
        public static void CheckProjectProtection(byte[] projectProtectionBytes)
        {
            bool passwordMatches;
            do
            {
                GetPasswordForm passwordForm = new GetPasswordForm(string.Empty, false, ResLibViewerStrings.PackAndGoForm_Protected_Container, null);
                if (GuiHelpers.ShowDialogEx(passwordForm) != DialogResult.OK || string.IsNullOrEmpty(passwordForm.EnteredPassword))
                {
                    throw new OperationCanceledException();
                }
                string password = passwordForm.EnteredPassword;
                if (string.IsNullOrEmpty(password))
                {
                    throw new OperationCanceledException();
                }
                byte[] enteredBytes = GetProjectProtectionBytes(password);
                // The bytes are compared by length first, then one by one, stopping at the first
                // difference. A wrong password shows a message and loops back to the dialog.
                passwordMatches = enteredBytes.Length == projectProtectionBytes.Length;
                if (passwordMatches)
                {
                    for (int i = 0; i < enteredBytes.Length; i++)
                    {
                        if (enteredBytes[i] != projectProtectionBytes[i])
                        {
                            passwordMatches = false;
                            break;
                        }
                    }
                }
                if (!passwordMatches)
                {
                    MessageBoxEx.Show(ResLibGoStrings.Wrong_password_entered_);
                }
            } while (!passwordMatches);
        }

        public long SplitSizeBytes { get; }

        public bool LayerNotAdjustable { get; }

        public ProcessInfo ProcessInfo { get; }

        public override bool PackResource => true;

        /// <summary>
        /// True only while SaveProject's container is open, because the usage is disposed and
        /// nulled when the save ends.
        /// </summary>
        public bool IsBinaryStorage => binStorageUsage != null;

        /// <summary>
        /// Returns null for a layer that has no entry in the export's settings.
        /// </summary>
        public PackAndGoLayerSettings GetPackAndGoLayerSettings(BaseLayer layer)
        {
            if (packAndGoLayerSettings.TryGetValue(layer, out PackAndGoLayerSettings layerSettings))
            {
                return layerSettings;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no container is open, that is, outside the container branch of
        /// SaveProject.
        /// </summary>
        public SharedUsageOffer<BinaryStorage> GetBinaryStorageUsageOffer()
        {
            return binStorageUsage?.OfferShare();
        }

        /// <summary>
        /// Copies another export's path mappings so that the files, directories and models it
        /// already packed are reused. Dictionary.Add throws on a key already present here, so this
        /// fits settings that have packed nothing yet.
        /// </summary>
        public void InheritPackedFiles(PackAndGoSettings otherSettings)
        {
            otherSettings.packedFiles.ForEach(p => packedFiles.Add(p.Key, p.Value));
            otherSettings.packedDirectories.ForEach(p => packedDirectories.Add(p.Key, p.Value));
            otherSettings.packedModels.ForEach(p => packedModels.Add(p.Key, p.Value));
        }

        /// <summary>
        /// Returns the container path for a .cmp target, and otherwise the path of the project file
        /// written into the folder. approxUncompressedSize only scales the progress bar.
        /// protectionBytes, when given, are stored as their own blob next to the project.
        /// </summary>
        public string SaveProject(long approxUncompressedSize, bool print, bool savedWindowLayouts, byte[] protectionBytes)
        {
            if (Folder.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase))
            {
                // The storage is opened before the project is built, so any packing done through
                // these settings during SaveXml lands in the container, and GetFreeFileName checks
                // names there.
                binStorageUsage = BinStoragePool.Default.OpenStorage(Folder, true, 8, SplitSizeBytes);
                ContainerSizeChangeHandler sizeHandler = null;
                using (IProgressBar progressBar = ProcessInfo.Pbc?.Create(string.Format(ResLibGoDataStrings.Current_Size___0_, "0 MB") + "  " + string.Format(ResLibGoDataStrings.Compression_Ratio___0_, "100 %"), ProgressStyle.Normal))
                {
                    if (progressBar != null)
                    {
                        // The handler exists only when there is a progress bar, and that also
                        // decides whether the final size and ratio are logged below.
                        sizeHandler = new ContainerSizeChangeHandler(progressBar, binStorageUsage.Resource, approxUncompressedSize, 1048576L);
                    }
                    int chopCount;
                    try
                    {
                        BaseProject project;
                        if (print)
                        {
                            project = new PrintProject(Main, Folder);
                        }
                        else
                        {
                            project = new MainProject(Main, Folder);
                        }
                        XmlDocument projectXml = project.SaveXml(this, savedWindowLayouts);
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            projectXml.Save(memoryStream);
                            ArraySegment<byte> buffer = memoryStream.GetBufferForced();
                            // The blob is named "layoutproject" for print projects and "project"
                            // otherwise. Only buffer.Count bytes are written, so the written
                            // length bounds the blob rather than the size of the backing array.
                            StoredObject projectBlob = new SingleBlob(binStorageUsage.Resource, print ? "layoutproject" : "project");
                            projectBlob.Write(buffer, buffer.Count, CompressionType.BrotliOptimal);
                        }
                        if (protectionBytes != null)
                        {
                            StoredObject protectionBlob = new SingleBlob(binStorageUsage.Resource, "projectprotection");
                            protectionBlob.Write(protectionBytes, protectionBytes.Length, CompressionType.BrotliOptimal);
                        }
                        ProcessInfo.LogInfo(string.Format(ResLibViewerStrings.Created_new_0_, Path.GetFileName(project.FilePath)));
                        // Read here because the resource is no longer usable once the finally
                        // block has disposed it.
                        chopCount = binStorageUsage.Resource.ChopCount;
                    }
                    finally
                    {
                        // Disposing in finally releases the container even when saving throws.
                        // Nulling the field sends any later pack calls back to the disk branch.
                        binStorageUsage.Dispose();
                        binStorageUsage = null;
                    }
                    if (sizeHandler != null)
                    {
                        ProcessInfo.LogInfo(string.Format(ResLibGoDataStrings.Total_Size___0_, StoredObjectInfo.GetSizeString(sizeHandler.currentCompressed)));
                        // Uses the last totals the handler received. Example: 30 MB compressed
                        // from 120 MB uncompressed gives 100 * 30 / 120 = 25, logged as 25 %.
                        int ratio = Round.Int(100d * sizeHandler.currentCompressed / sizeHandler.currentUncompressed);
                        ProcessInfo.LogInfo(string.Format(ResLibGoDataStrings.Compression_Ratio___0_, ratio.ToString() + " %"));
                        // Splits are only logged when the storage reports more than one chop.
                        if (chopCount > 1)
                        {
                            ProcessInfo.LogInfo(string.Format(ResLibGoDataStrings.Splits___0_, chopCount));
                        }
                    }
                }
                return Folder;
            }

            Directory.CreateDirectory(Folder);
            // The project file is named after the folder's last segment. For example, a folder
            // Out\Site gets Out\Site\Site plus Main.ProjectExtension.
            MainProject mainProject = new MainProject(Main, Path.Combine(Folder, Path.GetFileName(Folder) + Main.ProjectExtension));
            mainProject.SaveXml(this, savedWindowLayouts).Save(mainProject.FilePath);
            ProcessInfo.LogInfo(string.Format(ResLibViewerStrings.Created_new_0_, Path.GetFileName(mainProject.FilePath)));
            return mainProject.FilePath;
        }

        /// <summary>
        /// Splits the desired path, then renames the file part with MiscHelpers.nextName until
        /// nothing of that name exists. It checks the container when one is open and otherwise the
        /// disk below Folder, so Resources\a.png comes back unchanged if it is free. The name is
        /// only checked, not reserved, so two calls made before either one writes can return the
        /// same path.
        /// </summary>
        public string GetFreeFileName(string desiredRelativeFilePath)
        {
            string fileName = Path.GetFileNameWithoutExtension(desiredRelativeFilePath);
            string extension = Path.GetExtension(desiredRelativeFilePath);
            string directory = FileHelpers.FolderNameWithFinalBSlash(Path.GetDirectoryName(desiredRelativeFilePath));
            string relativePath = directory + fileName + extension;
            while (binStorageUsage != null && binStorageUsage.Resource.HasObjectWithName(relativePath)
                || binStorageUsage == null && File.Exists(Path.Combine(Folder, relativePath)))
            {
                MiscHelpers.nextName(ref fileName, 2);
                relativePath = directory + fileName + extension;
            }
            return relativePath;
        }

        public override string PackFile(string file, string subDir = "Resources", long? uncompressedSize = null)
        {
            // Normalizing first keeps different spellings of the same source on one packedFiles
            // entry.
            file = PathEx.NormalizeSafe(file);
            if (packedFiles.TryGetValue(file, out string packedPath))
            {
                // A file that was packed before returns its first target, so a shared resource is
                // stored only once.
                return PathEx.Combine("[RelativeFolder]", packedPath);
            }
            // The target is the cleaned file name under subDir, made unique. The returned path
            // carries the [RelativeFolder] prefix rather than Folder itself.
            string targetPath = GetFreeFileName(Path.Combine(subDir, FileHelpers.CleanFileName(Path.GetFileName(file), false)));
            PackFileTo(file, targetPath, uncompressedSize, CompressionType.BrotliOptimal);
            packedFiles.Add(file, targetPath);
            return PathEx.Combine("[RelativeFolder]", targetPath);
        }

        /// <summary>
        /// Writes raw bytes to relTargetPath, either in the container or under Folder. An existing
        /// target is left untouched, so the first write wins. Failures are logged through
        /// ProcessInfo and not thrown.
        /// </summary>
        public void PackDataTo(Span<byte> data, string relTargetPath, long? uncompressedSize = null, CompressionType compressionType = CompressionType.BrotliOptimal)
        {
            try
            {
                if (binStorageUsage != null)
                {
                    if (!binStorageUsage.Resource.HasObjectWithName(relTargetPath))
                    {
                        StoredObject blob = new SingleBlob(binStorageUsage.Resource, relTargetPath);
                        blob.Write(data, data.Length, compressionType);
                    }
                }
                else
                {
                    string targetPath = Path.Combine(Folder, relTargetPath);
                    if (!File.Exists(targetPath))
                    {
                        FileHelpers.CreateDirectorySafe(Path.GetDirectoryName(targetPath));
                        using (FileStream fileStream = File.Create(targetPath))
                        {
                            fileStream.Write(data);
                        }
                    }
                }
                UnstructedLoggerExtensions.LogDebug(ProcessInfo, string.Format(ResLibGoDataStrings.Packed__0_, relTargetPath));
            }
            catch (Exception ex)
            {
                UnstructedLoggerExtensions.LogError(ProcessInfo, ex, "Could not pack data");
            }
        }

        /// <summary>
        /// Follows the same target rules as PackDataTo: an existing target is kept, and errors are
        /// logged and swallowed. In the container branch, the whole source is read into memory and
        /// written as one blob.
        /// </summary>
        public void PackFileTo(string sourcePath, string relTargetPath, long? uncompressedSize = null, CompressionType compressionType = CompressionType.BrotliOptimal)
        {
            try
            {
                if (binStorageUsage != null)
                {
                    if (!binStorageUsage.Resource.HasObjectWithName(relTargetPath))
                    {
                        using (IStreamHandler streamHandler = FS.OpenFile(sourcePath))
                        {
                            CompressionType usedCompression = compressionType;
                            string extension = Path.GetExtension(sourcePath);
                            if (!string.IsNullOrEmpty(extension))
                            {
                                // JPEG, PNG, ZIP and LAZ sources are stored with
                                // CompressionType.None. Every other extension, or none, keeps the
                                // requested compressionType.
                                if (extension.Equals(".jpg", StringComparison.InvariantCultureIgnoreCase)
                                    || extension.Equals(".jpeg", StringComparison.InvariantCultureIgnoreCase)
                                    || extension.Equals(".png", StringComparison.InvariantCultureIgnoreCase)
                                    || extension.Equals(".zip", StringComparison.InvariantCultureIgnoreCase)
                                    || extension.Equals(".laz", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    usedCompression = CompressionType.None;
                                }
                            }
                            Stream sourceStream = streamHandler.Stream;
                            byte[] buffer = null;
                            int length = 0;
                            // length receives the number of bytes actually read, which can be
                            // smaller than the buffer, so only the first length bytes are written.
                            StreamExtensions.ReadRestOfStream(sourceStream, ref buffer, ref length);
                            StoredObject blob = new SingleBlob(binStorageUsage.Resource, relTargetPath);
                            // The recorded uncompressed size is the number of bytes read unless
                            // the caller passed one.
                            blob.Write(buffer.AsSpan(0, length), uncompressedSize ?? length, usedCompression);
                        }
                    }
                }
                else
                {
                    string targetPath = Path.Combine(Folder, relTargetPath);
                    if (!File.Exists(targetPath))
                    {
                        FileHelpers.CreateDirectory(Path.GetDirectoryName(targetPath));
                        // A plain file on disk is copied directly, and any other source is
                        // streamed through FS.OpenFile.
                        if (File.Exists(sourcePath))
                        {
                            File.Copy(sourcePath, targetPath);
                        }
                        else
                        {
                            using (IStreamHandler streamHandler = FS.OpenFile(sourcePath))
                            {
                                Stream sourceStream = streamHandler.Stream;
                                using (FileStream targetStream = File.Create(targetPath))
                                {
                                    sourceStream.CopyTo(targetStream);
                                }
                            }
                        }
                    }
                }
                UnstructedLoggerExtensions.LogDebug(ProcessInfo, string.Format(ResLibGoDataStrings.Packed__0_, relTargetPath));
            }
            catch (Exception ex)
            {
                UnstructedLoggerExtensions.LogError(ProcessInfo, ex, "Could not pack file of path '" + sourcePath + "'");
            }
        }

        /// <summary>
        /// Reserves a unique relative folder below targetSuperFolder for a source directory, keyed
        /// by its full path. Nothing is copied here. A drive root has no name and becomes root.
        /// </summary>
        public string DeterminePackedRelativePath(string sourceDirPath, string targetSuperFolder)
        {
            sourceDirPath = FileHelpers.GetFullPathSafe(sourceDirPath);
            if (packedDirectories.TryGetValue(sourceDirPath, out string newRelPath))
            {
                return newRelPath;
            }
            string dirName = Path.GetFileName(sourceDirPath);
            if (string.IsNullOrEmpty(dirName))
            {
                dirName = "root";
            }
            newRelPath = Path.Combine(targetSuperFolder, dirName);
            int counter = 1;
            // The counter is incremented before use, so the first suffix is _2. For example, two
            // different folders named Data under Pack get Pack\Data and then Pack\Data_2, compared
            // case-insensitively against earlier reservations only.
            while (packedDirectories.Values.Any(s => s.Equals(newRelPath, StringComparison.InvariantCultureIgnoreCase)))
            {
                counter++;
                newRelPath = Path.Combine(targetSuperFolder, dirName) + "_" + counter.ToString();
            }
            packedDirectories.Add(sourceDirPath, newRelPath);
            return newRelPath;
        }

        /// <summary>
        /// Passes no preloaded instance, so the model is loaded from disk and disposed afterwards.
        /// </summary>
        public override string PackModel(string modelFilePath, CompressionType compressionType)
        {
            return PackModel(modelFilePath, null, compressionType);
        }

        /// <summary>
        /// Each full model path is packed once and its result cached. An instance passed in by the
        /// caller stays the caller's to dispose. One loaded here is disposed in finally, even when
        /// Pack throws, and in that case nothing is cached.
        /// </summary>
        public string PackModel(string modelFilePath, BaseModelInstance modelInstance, CompressionType compressionType)
        {
            modelFilePath = FileHelpers.GetFullPathSafe(modelFilePath);
            if (packedModels.TryGetValue(modelFilePath, out string packedPath))
            {
                return packedPath;
            }
            bool ownsInstance = false;
            try
            {
                if (modelInstance == null)
                {
                    modelInstance = DrawableModel.ModelInstanceLoader.Instance.LoadModelInstance(modelFilePath);
                    ownsInstance = true;
                }
                packedPath = modelInstance.Pack(this, compressionType);
                packedModels.Add(modelFilePath, packedPath);
                return packedPath;
            }
            finally
            {
                if (ownsInstance && modelInstance != null)
                {
                    modelInstance.Dispose();
                }
            }
        }

        /// <summary>
        /// Follows the container's running totals through its DataWritten event. It refreshes the
        /// progress bar each time the compressed size has grown by updateEvery bytes since the last
        /// refresh, which is 1,048,576 bytes by default.
        /// </summary>
        private class ContainerSizeChangeHandler
        {
            private readonly IProgressBar progressBar;
            private readonly long approxUncompressedSize;
            private readonly long updateEvery;
            internal long currentCompressed;
            internal long currentUncompressed;
            private long lastUpdateCompressed;

            public ContainerSizeChangeHandler(IProgressBar progressBar, BinaryStorage binStorage, long approxUncompressedSize, long updateEvery = 1048576L)
            {
                this.progressBar = progressBar;
                this.approxUncompressedSize = approxUncompressedSize;
                this.updateEvery = updateEvery;
                binStorage.DataWritten += BinStorage_OnDataWritten;
            }

            /// <summary>
            /// Item1 is the compressed total and Item2 the uncompressed total. Both are stored on
            /// every event, so SaveProject can log the final values even between refreshes. For
            /// example, 5,242,880 compressed bytes shifted right by 20 shows as 5 MB.
            /// </summary>
            private void BinStorage_OnDataWritten(object sender, (long, long) e)
            {
                currentCompressed = e.Item1;
                currentUncompressed = e.Item2;
                if (currentCompressed - lastUpdateCompressed >= updateEvery)
                {
                    lastUpdateCompressed = currentCompressed;
                    ProgressBarExtensions.SetStatus(progressBar,
                        string.Format(ResLibGoDataStrings.Current_Size___0_, (currentCompressed >> 20).ToString() + " MB")
                        + "  "
                        + string.Format(ResLibGoDataStrings.Compression_Ratio___0_, Round.Int(100d * currentCompressed / currentUncompressed).ToString() + " %"));
                    // Progress is the uncompressed fraction of the caller's estimate, so 60 MB
                    // written of an expected 120 MB shows 0.5.
                    ProgressBarExtensions.SetProgress(progressBar, (double)currentUncompressed / approxUncompressedSize);
                }
            }
        }
    }
}
