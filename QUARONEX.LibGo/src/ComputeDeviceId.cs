using System;
using QUARONEX.LibGo.ComputeDevice;

namespace QUARONEX.LibGo {
    /// <summary>
    /// Identifiziert einen ComputeDevice.
    /// </summary>
    public abstract class ComputeDeviceId: IComparable<ComputeDeviceId>
    {
        /// <summary>
        /// Abstrakter Device-Typ, z.B. "GT 1030" für eine NVidia-GPU.
        /// </summary>
        public readonly string Api;

        /// <summary>
        /// CPU, GPU
        /// </summary>
        public readonly ComputeDeviceType Type;

        /// <summary>
        /// Liefert DeviceContext für diesen Device.
        /// </summary>
        public abstract DeviceContext CreateContext ();

        /// <summary>
        /// Configuration value selecting no compute device.
        /// </summary>
        public const string NoComputeDevice = "Disabled";

        /// <summary>
        /// Configuration value letting the device be chosen automatically.
        /// </summary>
        public const string AutoComputeDevice = "Auto";
        
        /// <summary>
        /// Priorität (je höher, desto besser)
        /// </summary>
        public readonly int Priority;
        
        /// <summary>
        /// Voller Name der Instanz, z.B. "GeForce GT 1030 #1".
        /// </summary>
        public readonly string FullName;

        /// <summary>
        /// All fields are readonly, so an identity cannot change after construction.
        /// </summary>
        protected ComputeDeviceId (
            string        api,
            ComputeDeviceType type,
            string fullName,
            int           prio
        )
        {
            Api = api;
            Type = type;
            FullName = fullName;
            Priority = prio;
        }

        public int CompareTo (ComputeDeviceId other) {
            // Orders ascending by Priority, so after sorting the preferred device is last; a null
            // argument throws.
            return Priority.CompareTo(other.Priority);
        }
    }
}
