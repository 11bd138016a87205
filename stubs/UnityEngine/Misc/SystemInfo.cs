// Stand-in for Unity's SystemInfo: facts about this machine; deviceUniqueIdentifier is a stable hash of per-machine values.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class SystemInfo
    {
        static string s_DeviceId;

        public const string unsupportedIdentifier = "n/a";

        /// <summary>40 hex digits (SHA-1, like Unity on desktop) of the machine id, else the machine and user names; the same on every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId != null) return s_DeviceId;
                string seed = null;
                foreach (string f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    try
                    {
                        if (File.Exists(f)) seed = File.ReadAllText(f).Trim();
                    }
                    catch (Exception)
                    {
                        // unreadable: try the next source
                    }
                    if (!string.IsNullOrEmpty(seed)) break;
                }
                if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName + "/" + Environment.UserName;
                using (SHA1 sha = SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
                    var sb = new StringBuilder(40);
                    foreach (byte b in hash) sb.Append(b.ToString("x2"));
                    s_DeviceId = sb.ToString();
                }
                return s_DeviceId;
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return "PC"; } }
        /// <summary>
        /// Always Desktop in this stub; Unity reports the running platform's actual device type.
        /// </summary>
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// This stub gives the process architecture name, whereas Unity gives the processor's model
        /// name.
        /// </summary>
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>
        /// These graphics values are fixed in this stub; Unity reports the real graphics device's
        /// name, vendor, version and memory size.
        /// </summary>
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "Unity Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static bool supportsVibration { get { return false; } }
    }
}
