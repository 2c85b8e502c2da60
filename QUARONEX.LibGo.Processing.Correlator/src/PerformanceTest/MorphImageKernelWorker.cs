/*
 * Base for morphology workers, plus a benchmark that times each available implementation on one
 * synthetic image and checks that they agree. TestImplementations walks the providers lazily, so
 * each device provider is created just before its test and disposed right after. The first
 * provider to finish its timed runs becomes the reference, and each later result must match it
 * byte for byte. A failing provider is logged as a warning and the loop moves on.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.ComputeDevice;
using System.Diagnostics;

namespace QUARONEX.LibGo.Processing.Correlator.PerformanceTest
{
    public abstract class MorphImageKernelWorker : IDisposable
    {
        public abstract unsafe void MorphImage(byte* inputPtr, int width, int height, MorphImageOp op, int size, byte* outputPtr);

        public static unsafe void TestImplementations(ProcessInfo processInfo)
        {
            int width = 2000;
            int height = 1000;
            MorphImageOp op = MorphImageOp.Dilate;
            // With size 21 each output pixel takes the maximum over a 43 by 43 window.
            int size = 21;

            int repeatCPU = 1;
            int repeatGPU = 50;

            //initialize input array
            byte[] inputArray = new byte[width * height];
            // Besides the bottom-right quadrant filled with 255 below, the image has one pixel of
            // value 1 at the top-left corner; all other pixels are 0.
            inputArray[0] = 1;

            for(int y = height/2; y < height; ++y)
            {
                for(int x = width/2; x < width; ++x)
                {
                    inputArray[x + y * width] = 255;
                }
            }

            byte[] outputArray = new byte[width * height];
            byte[] otherArray = new byte[width * height];

            fixed (byte* inputPtr = inputArray)
            fixed (byte* outputPtr = outputArray)
            fixed (byte* otherPtr = otherArray)
            {
                // Starts at the reference array and switches to otherArray once a provider has
                // finished its timed runs.
                var outputOtherPtr = outputPtr;

                using IProgressBar? progress = processInfo.Pbc?.Create(processInfo.ProcessTitle, ProgressStyle.Noraml);
                //the first will be used as reference
                foreach (var (provider, repeat, name) in GetWorkerProviders(processInfo, repeatCPU, repeatGPU))
                {
                    // The provider is released here because the using block below is not reached
                    // when cancellation throws.
                    if (processInfo.Canceled)
                    {
                        provider.Dispose();
                        processInfo.ThrowIfCancellationRequested();
                    }
                    try
                    {
                        using (provider)
                        {
                            using (var worker = provider.CreateWorker())
                            {
                                progress?.SetStatus($"Testing '{name}'");

                                //warm up
                                {
                                    // Warm-up is a tenth of the timed runs: 5 for the 50 device
                                    // repeats, and none when repeat is 1.
                                    int repeat2 = repeat / 10;
                                    for (int i = 0; i < repeat2; ++i)
                                    {
                                        worker.MorphImage(inputPtr, width, height, op, size, outputOtherPtr);
                                        processInfo.ThrowIfCancellationRequested();
                                    }
                                }

                                var sw = Stopwatch.StartNew();
                                for (int i = 0; i < repeat; ++i)
                                {
                                    worker.MorphImage(inputPtr, width, height, op, size, outputOtherPtr);
                                    processInfo.ThrowIfCancellationRequested();
                                }
                                // Average per call; ElapsedMilliseconds counts whole milliseconds,
                                // so with one repeat the figure has no fraction.
                                double ms = (double)sw.ElapsedMilliseconds / repeat;
                                processInfo.LogInfo($"{name}: {ms:#.00} ms");


                                // The pointer moves only after the timed loop, so if the first
                                // provider throws earlier, the next one becomes the reference.
                                if (outputOtherPtr == outputPtr)
                                {
                                    outputOtherPtr = otherPtr;
                                }
                                else
                                {
                                    AssertEqual(outputArray, otherArray);
                                    // Cleared so a later provider that leaves pixels unwritten
                                    // cannot pass by matching the previous provider's data.
                                    otherArray.AsSpan().Clear();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        processInfo.LogWarning(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Throws on the first differing byte; other must be at least as long as main.
        /// </summary>
        static void AssertEqual(byte[] main, byte[] other)
        {
            for (int i = 0; i < main.Length; ++i)
            {
                if (main[i] != other[i])
                {
                    throw new Exception("Result not as expected");
                }
            }
        }

        private static IEnumerable<(MorphImageKernelWorkerProvider worker, int repeat, string name)> GetWorkerProviders(ProcessInfo processInfo, int cpuRepeats, int gpuRepeats)
        {
            string cppName = $".NET C# Normal ({ApplicationInfo.WorkerThreadCount} Threads)";
            yield return (new BasicMorphImageKernelWorkerProvider(), cpuRepeats, cppName);

            foreach (var device in DeviceRegistration.AvailableComputeDevices)
            {
                (MorphImageKernelWorkerProvider worker, int repeat, string name) friendlyNameWorker = default;
                // A yield return may not sit inside a try block that has a catch, so the result is
                // kept in a local and yielded after the try.
                try
                {
                    // Devices of CPU type get the CPU repeat count, all others the GPU count.
                    int repeat = device.Type == ComputeDeviceType.CPU ? cpuRepeats : gpuRepeats;
                    var tmpProvider = new DeviceMorphImageKernelWorkerProvider(device);
                    friendlyNameWorker = (tmpProvider, repeat, device.FullName);
                }
                catch (Exception ex)
                {
                    processInfo.LogWarning(ex);
                }

                // A device whose provider constructor threw leaves the default tuple with a null
                // provider and is skipped.
                if (friendlyNameWorker.worker != null)
                {
                    yield return friendlyNameWorker;
                }
            }
        }

        public virtual void Dispose() { }
    }
}
