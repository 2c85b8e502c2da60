/*
 * Attribute that records a platform name in its public Platform field.
 */
using System;

namespace System.Runtime.Versioning
{
    public class SupportedOSPlatformAttribute : Attribute
    {
        public string Platform;

        public SupportedOSPlatformAttribute(string platform)
        {
            Platform = platform;
        }
    }
}
