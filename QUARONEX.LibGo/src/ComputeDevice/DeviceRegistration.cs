/*
 * Discovers compute devices once per process. It loads optional backend assemblies and lets each
 * backend's DeviceRegistration subclass add devices to a shared dictionary keyed by name. The
 * first read of AvailableComputeDevices or GetPreferredDevice runs Initialize, which stores the
 * sorted device list. GetPreferredDevice then chooses from that list according to
 * PreferredComputeDevice.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.ComputeDevice;

public abstract class DeviceRegistration
{
    private static readonly object  lockObject = new object();
    private static          bool    initialized;
    private static          ComputeDeviceId[] availableComputeDevices = [];

    /// <summary>
    /// Accepts "Auto", "Disabled" or a device FullName, compared case-insensitively. It is read on
    /// every GetPreferredDevice call.
    /// </summary>
    public static string            PreferredComputeDevice = "Auto";

    public abstract void RegisterDevices(Dictionary<string, ComputeDeviceId> devices);

    /// <summary>
    /// Returns preferredName when it is free. Otherwise it appends a counter starting at 2: if
    /// "GPU" and "GPU [2]" are taken, the result is "GPU [3]". Keys are matched with the
    /// dictionary's comparer, which is case-insensitive in Initialize.
    /// </summary>
    protected static string getUnusedName(Dictionary<string, ComputeDeviceId> dict, string preferredName)
    {
        if (dict.ContainsKey(preferredName))
        {
            var i = 2;
            var basePreferredName = preferredName;
            do
            {
                preferredName = basePreferredName + $" [{i++}]";
            } while (dict.ContainsKey(preferredName));
        }

        return preferredName;
    }

    public static ComputeDeviceId[] AvailableComputeDevices
    {
        get
        {
            if (!initialized)
                Initialize();

            return availableComputeDevices;
        }
    }

    static void Initialize()
    {
        lock (lockObject)
        {
            // This second check, inside the lock, lets a caller that waited for the lock return
            // without registering devices again.
            if (initialized)
                return;

            var devices = new Dictionary<string, ComputeDeviceId>(StringComparer.OrdinalIgnoreCase);
            foreach (string assemblyQualifiedInitializerTypeName in new[]
            {
                "QUARONEX.LibGo.OpenCL.OpenCLDeviceRegistration, QUARONEX.LibGo.OpenCL",
                "QUARONEX.LibGo.CUDA.CUDADeviceRegistration, QUARONEX.LibGo.CUDA"
            })
            {
                try
                {
                    // Takes the text after the first comma, trimmed, and appends ".dll", e.g.
                    // "QUARONEX.LibGo.CUDA.dll", then looks for it in the library folder.
                    var assemblyName = assemblyQualifiedInitializerTypeName[(assemblyQualifiedInitializerTypeName.IndexOf(',') + 1)..].Trim() + ".dll";
                    assemblyName = Path.Combine(MiscHelpers.QuaronexLibraryFolder, assemblyName);

                    Assembly.LoadFrom(assemblyName);
                    // If the type does not resolve, that backend is skipped without a warning.
                    var initializerType = Type.GetType(assemblyQualifiedInitializerTypeName);
                    if(initializerType != null)
                    {
                        var initializer = (DeviceRegistration)Activator.CreateInstance(initializerType)!;
                        initializer.RegisterDevices(devices);
                    }
                }
                catch (FileNotFoundException)
                {
                    // expected if the specified library doesn't exist
                }
                catch (Exception ex)
                {
                    // Any other failure is logged, and the loop continues with the next backend.
                    GlobalLog.LogWarning(ex);
                }
            }
            var avail = devices.Values.ToArray();
            // Sorting uses ComputeDeviceId's own ordering, which decides the Auto pick.
            Array.Sort(avail);
            availableComputeDevices = avail;
            initialized = true;
        }
    }

    public static ComputeDeviceId? GetPreferredDevice()
    {
        if (!initialized)
            Initialize();

        if ("Disabled".Equals(PreferredComputeDevice, StringComparison.OrdinalIgnoreCase))
            return null;

        if (!"Auto".Equals(PreferredComputeDevice, StringComparison.OrdinalIgnoreCase))
        {
            foreach (var device in AvailableComputeDevices)
            {
                if (device.FullName.Equals(PreferredComputeDevice, StringComparison.OrdinalIgnoreCase))
                    return device;
            }
            GlobalLog.LogWarning($"Specified preferred compute device '{PreferredComputeDevice}' was not found or is not supported. Using Auto instead.");
        }

        // Reached for Auto or for a name that was not found; returns the first device in the
        // sorted list.
        foreach (var device in AvailableComputeDevices)
            return device;

        GlobalLog.LogWarning("No compute device registered that supports the any of the requested APIs.");

        return null;
    }
}
