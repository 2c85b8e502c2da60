namespace QUARONEX.LibGo.Helpers
{
    /// <summary>Simple reference key object for lock objects</summary>
    public sealed class KeyObject
    {
        /// <summary>
        /// Instances are compared only by reference, so each one is a distinct lock key.
        /// </summary>
        public KeyObject() { }
    }
}
