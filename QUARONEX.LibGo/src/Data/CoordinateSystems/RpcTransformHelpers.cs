/*
 * Finds and reads the RPC metadata and AFFTRS affine correction files that sit next to an image,
 * and writes AFFTRS files back. It also forwards transform geometry and refinement to a pluggable
 * implementation, which Initialize must install before GetCorners, GetExtent or ComputeRefinement
 * run. GetRpcParametersFromFile lists the image's directory once and picks an RPC file by fixed
 * naming patterns. It then calls addAfftrs, which applies a correction only when exactly one
 * candidate file exists. CreateFileAfftrs writes the same layout that addAfftrs parses, including
 * the one-based offsets on AL and BS.
 */
using System.Globalization;
using QUARONEX.LibGo.CoordinateSystems;
using System.Collections.Generic;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.CoordinateSystems
{
    public static class RpcTransformHelpers
    {
        #region interface implementation

        /// <summary>
        /// Stays null until Initialize receives a non-null implementation; the three forwarding
        /// methods below use it without a check.
        /// </summary>
        private static IRpcTransformHelpers rpcTransformHelpers;

        /// <summary>
        /// A lower Priority value wins, and the first non-null argument is always taken. For
        /// example, after priorities 5 and then 3, the second stays installed and a later 7 is
        /// ignored. Null arguments change nothing.
        /// </summary>
        public static void Initialize(IRpcTransformHelpers _rpcTransformHelpers)
        {
            if (_rpcTransformHelpers != null)
            {
                if (rpcTransformHelpers == null || _rpcTransformHelpers.Priority < rpcTransformHelpers.Priority)
                {
                    rpcTransformHelpers = _rpcTransformHelpers;
                }
            }
        }

        public static DVector2[] GetCorners(RpcTransform rpcTransform)
        {
            return rpcTransformHelpers.GetCorners(rpcTransform);
        }

        public static Extent GetExtent(RpcTransform rpcTransform)
        {
            return rpcTransformHelpers.GetExtent(rpcTransform);
        }

        public static RpcRefinementResult ComputeRefinement(RpcTransform rpcTransform, double pixelSize, double stddevA0, double stddevB0, RpcRefinementCorrectionType correctionType, List<GroundControlPoint> groundControlPoints, double thresholdMaxNV = 4, int maxIterations = 10, double thresholdMaxDeltaX = 0.001, System.IO.TextWriter log = null)
        {
            return rpcTransformHelpers.ComputeRefinement(rpcTransform, pixelSize, stddevA0, stddevB0, correctionType, groundControlPoints, thresholdMaxNV, maxIterations, thresholdMaxDeltaX, log);
        }

        #endregion

        public static RpcParameters GetRpcParametersFromFile(string filepath)
        {
            RpcParameters rpcParameters = null;
            // A path that is not rooted, valid and normal yields null without touching the file
            // system.
            if (PathEx.IsPathRootedValidNormal(filepath))
            {
                DirectoryFiles files = new DirectoryFiles(FS.GetFiles(PathEx.GetParentPath(filepath), false));
                string filename = PathEx.GetFileName(filepath);
                string noextfilename = PathEx.GetFileNameWithoutExtension(filename);

                string temp;
                // The XML name keeps the image extension, so scene.tif looks for
                // scene.tif.rpc.xml. This form is checked first, and only the image's own AFFTRS
                // names are searched after it.
                if (files.TryGetFile(filename + ".rpc.xml", out temp))
                {
                    rpcParameters = RpcParameters.LoadFromXmlFile(temp);
                    addAfftrs(files, filepath, rpcParameters);
                    return rpcParameters;
                }

                // Checked in this order, and the first existing file wins. For IMG_P.tif the names
                // are IMG_P_rpc.txt, IMG_P.rpc, IMG_P.rpb, IMG__rpc.txt, IMG_M_rpc.txt and
                // IMG_P_rpc.txt. The last three drop the final character of the base name, which
                // must therefore be at least one character long.
                List<string> rpcpartialfilenames = new List<string>();
                rpcpartialfilenames.Add(noextfilename + "_rpc.txt"); //ASTER DEM
                rpcpartialfilenames.Add(noextfilename + ".rpc");
                rpcpartialfilenames.Add(noextfilename + ".rpb"); //ECW
                rpcpartialfilenames.Add(string.Concat(noextfilename.AsSpan(0, noextfilename.Length - 1), "_rpc.txt".AsSpan())); //SPOT5 _rpc.txt ends with P or M - no extension
                rpcpartialfilenames.Add(string.Concat(noextfilename.AsSpan(0, noextfilename.Length - 1), "M_rpc.txt".AsSpan())); //SPOT5
                rpcpartialfilenames.Add(string.Concat(noextfilename.AsSpan(0, noextfilename.Length - 1), "P_rpc.txt".AsSpan())); //SPOT5
                foreach (string rpcfilename in rpcpartialfilenames)
                {
                    if (files.TryGetFile(rpcfilename, out var rpcfilepath))
                    {
                        rpcParameters = new RpcParameters(rpcfilepath);
                        addAfftrs(files, filepath, rpcParameters);
                        // AFFTRS names are searched for the RPC file as well; if both calls find a
                        // file, this second one overwrites the values set by the first.
                        addAfftrs(files, rpcfilepath, rpcParameters);
                        break;
                    }
                }
            }
            return rpcParameters;
        }

        /// <summary>
        /// Gathers AFFTRS candidates from the file's base name: any base.*.AFFTRS, base.AFFTRS,
        /// base_rpc.txt.AFFTRS and, for names starting with DIM_, the RPC_ counterpart of the full
        /// name, so DIM_X.XML also tries RPC_X.XML.AFFTRS. Exactly one candidate is parsed and
        /// returns true. Several candidates log a warning and return false, as does none, and
        /// neither case changes rpcParameters.
        /// </summary>
        private static bool addAfftrs(DirectoryFiles dirFiles, string filepath, RpcParameters rpcParameters)
        {
            string filename = PathEx.GetFileName(filepath);
            string noextfilename = PathEx.GetFileNameWithoutExtension(filename);
            UniqueList<string> afftrsFiles = new UniqueList<string>(1);
            afftrsFiles.AddRange(dirFiles.GetFiles(noextfilename + ".*.AFFTRS"));

            if (dirFiles.TryGetFile(noextfilename + ".AFFTRS", out var temp))
            {
                afftrsFiles.Add(temp);
            }
            if (dirFiles.TryGetFile(noextfilename + "_rpc.txt.AFFTRS", out temp))
            {
                afftrsFiles.Add(temp);
            }
            if (filename.StartsWith("DIM_", StringComparison.OrdinalIgnoreCase))
            {
                string dimFileName = "RPC_" + filename["DIM_".Length..];
                if (dirFiles.TryGetFile(dimFileName + ".AFFTRS", out temp))
                {
                    afftrsFiles.Add(temp);
                }
            }

            // The first line holds AL AS A0 and the second BL BS B0, separated by spaces. Both
            // one-based terms, AL and BS, lose 1 on reading, mirroring the +1 that
            // CreateFileAfftrs writes.
            if (afftrsFiles.Count == 1)
            {
                using (var file = FS.OpenFile(afftrsFiles.GetFirst()))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(file.Stream))
                    {
                        string aLine = sr.ReadLine();
                        string bLine = sr.ReadLine();
                        string originLine = sr.ReadLine();
                        string[] aValues = aLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        rpcParameters.AL = double.Parse(aValues[0], System.Globalization.CultureInfo.InvariantCulture) - 1; //AFFTRS is from ImageLib where 1 is the base
                        rpcParameters.AS = double.Parse(aValues[1], System.Globalization.CultureInfo.InvariantCulture);
                        rpcParameters.A0 = double.Parse(aValues[2], System.Globalization.CultureInfo.InvariantCulture);

                        string[] bValues = bLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        rpcParameters.BL = double.Parse(bValues[0], System.Globalization.CultureInfo.InvariantCulture);
                        rpcParameters.BS = double.Parse(bValues[1], System.Globalization.CultureInfo.InvariantCulture) - 1;
                        rpcParameters.B0 = double.Parse(bValues[2], System.Globalization.CultureInfo.InvariantCulture);

                        // The third line is optional. Only when it contains RPCOrigin, in any
                        // case, are that word and every # removed and the next two numbers read as
                        // the origin.
                        if (originLine != null)
                        {
                            if (originLine.ContainsNoCase("RPCOrigin"))
                            {
                                originLine = originLine.ReplaceString("RPCOrigin", "", StringComparison.OrdinalIgnoreCase).Replace("#", "");
                                string[] originValues = originLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                rpcParameters.RPCOriginX = double.Parse(originValues[0], CultureInfo.InvariantCulture);
                                rpcParameters.RPCOriginY = double.Parse(originValues[1], CultureInfo.InvariantCulture);
                            }
                        }
                        return true;
                    }
                }
            }
            else if (afftrsFiles.Count > 1)
            {
                GlobalLog.LogWarning(filepath + " multiple AFFTRS defined.");
            }

            return false;
        }

        /// <summary>
        /// Public form of addAfftrs that lists the parent directory itself; a path that is not
        /// rooted, valid and normal returns false.
        /// </summary>
        public static bool AddAfftrs(string filepath, RpcParameters rpcParameters)
        {
            return PathEx.IsPathRootedValidNormal(filepath) && addAfftrs(new DirectoryFiles(FS.GetFiles(PathEx.GetParentPath(filepath), false)), filepath, rpcParameters);
        }

        /// <summary>
        /// The origin comes from the optional arguments, 0 by default, not from refinementResult.
        /// </summary>
        public static void CreateFileAfftrs(string filePath, RpcRefinementResult refinementResult, double rpcOriginX = 0, double rpcOriginY = 0)
        {
            CreateFileAfftrs(filePath, refinementResult.A0, refinementResult.AL, refinementResult.AS, refinementResult.B0, refinementResult.BL, refinementResult.BS, rpcOriginX, rpcOriginY);
        }

        public static void CreateFileAfftrs(string filePath, RpcParameters rpcParameters)
        {
            CreateFileAfftrs(filePath, rpcParameters.A0, rpcParameters.AL, rpcParameters.AS, rpcParameters.B0, rpcParameters.BL, rpcParameters.BS, rpcParameters.RPCOriginX, rpcParameters.RPCOriginY);
        }

        public static void CreateFileAfftrs(string filePath, double A0, double AL, double AS, double B0, double BL, double BS, double rpcOriginX = 0, double rpcOriginY = 0)
        {
            //Saves the affine translation for an RPC file

            using (var f = FS.CreateFile(filePath))
            {
                using System.IO.StreamWriter sw = new System.IO.StreamWriter(f.Stream);
                // Each value is right-aligned in 15 characters with eight decimals, and each line
                // is written in the order L, S, 0. For example, AL = 0.5 is written as 1.50000000
                // and read back by addAfftrs as 0.5.
                string strA0 = $"{A0.ToString("0.00000000", CultureInfo.InvariantCulture),15}";
                string strAL = $"{(AL + 1).ToString("0.00000000", CultureInfo.InvariantCulture),15}";     //ImageLib affine is +1 offset compared to most others
                string strAS = $"{(AS).ToString("0.00000000", CultureInfo.InvariantCulture),15}";
                string strB0 = $"{(B0).ToString("0.00000000", CultureInfo.InvariantCulture),15}";
                string strBL = $"{(BL).ToString("0.00000000", CultureInfo.InvariantCulture),15}";
                string strBS = $"{(BS + 1).ToString("0.00000000", CultureInfo.InvariantCulture),15}";      //ImageLib affine is +1 offset compared to most others

                sw.WriteLine(strAL + strAS + strA0);
                sw.WriteLine(strBL + strBS + strB0);
                // Written with the invariant culture, like the lines above, which matches the
                // reader's invariant parse.
                sw.WriteLine($"# RPCOrigin {rpcOriginX.ToString(CultureInfo.InvariantCulture)} {rpcOriginY.ToString(CultureInfo.InvariantCulture)}");
            }
        }

        /// <summary>
        /// Sets Affine Translation from 'from' RpcParameters to 'to' RpcParameters
        /// </summary>
        /// <param name="from">Base RpcParameters to get Affine Translation from</param>
        /// <param name="to">RpcParameters to set Affine Translation</param>
        public static void SetAfftrs(RpcParameters from, RpcParameters to)
        {
            // Nothing besides these eight values is written to to.
            to.A0 = from.A0;
            to.AL = from.AL;
            to.AS = from.AS;
            to.B0 = from.B0;
            to.BL = from.BL;
            to.BS = from.BS;
            to.RPCOriginX = from.RPCOriginX;
            to.RPCOriginY = from.RPCOriginY;
        }
    }
}
