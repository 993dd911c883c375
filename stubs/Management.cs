// Stand-in for the Windows management service (WMI) that System.Management reaches on Windows.
// Mono's System.Management does not implement it, so this answers the one query the program makes:
// the VolumeSerialNumber of a logical disk, read from this machine as the id of the root
// filesystem that statvfs() gives, written as 8 upper-case hex digits.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementObject
    {
        // struct statvfs is eleven 8-byte fields and then spare ints on x86-64 and arm64; f_fsid
        // is the ninth field.
        private const int StatvfsSize = 112;
        private const int FsidOffset = 64;

        private readonly string path;
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        [DllImport("libc", SetLastError = true)]
        private static extern int statvfs(string file, IntPtr buf);

        public ManagementObject(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Reads the properties of the object named by the path. Every logical disk is answered
        /// with the root filesystem of this machine.
        /// </summary>
        public void Get()
        {
            IntPtr buf = Marshal.AllocHGlobal(StatvfsSize);
            try
            {
                if (statvfs("/", buf) != 0)
                    throw new InvalidOperationException("statvfs failed for " + path + ": errno " + Marshal.GetLastWin32Error());
                long fsid = Marshal.ReadInt64(buf, FsidOffset);
                properties["VolumeSerialNumber"] = ((uint)fsid).ToString("X8");
            }
            finally
            {
                Marshal.FreeHGlobal(buf);
            }
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}
