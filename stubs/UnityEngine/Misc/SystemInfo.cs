// Stand-in for UnityEngine.SystemInfo: the machine's own facts where it has them, plausible device values where it has not (Unity engine replacement for running the game outside Unity).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_deviceUniqueIdentifier;

        /// <summary>
        /// Unlike Unity, whose SystemInfo properties are read-only and report the device, each
        /// property here has a setter, and the model and graphics values start as fixed numbers.
        /// </summary>
        public static string deviceModel { get; set; } = "Stand-in Device";
        public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
        public static int processorCount { get; set; } = Environment.ProcessorCount;
        public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024L * 1024L));
        public static int graphicsMemorySize { get; set; } = 512;
        public static int graphicsPixelFillrate { get; set; } = -1;
        public static int graphicsShaderLevel { get; set; } = 30;
        public static bool supportsRenderTextures { get; set; } = true;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_deviceUniqueIdentifier == null)
                {
                    string seed = Environment.MachineName + "/" + Environment.UserName;
                    try
                    {
                        if (File.Exists("/etc/machine-id"))
                        {
                            seed = File.ReadAllText("/etc/machine-id").Trim() + "/" + Environment.UserName;
                        }
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    StringBuilder sb = new StringBuilder(hash.Length * 2);
                    foreach (byte b in hash)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    s_deviceUniqueIdentifier = sb.ToString();
                }
                return s_deviceUniqueIdentifier;
            }
            set { s_deviceUniqueIdentifier = value; }
        }
    }
}
