// Stand-in for System.Management's ManagementObject (Windows WMI), compiled into SecureLib
// when not building on Windows, where WMI does not exist. It answers the one query SecureLib
// makes, win32_logicaldisk.deviceid="X:" and its "VolumeSerialNumber", from the drive named in
// the path ("/" on Linux): the 8 upper-case hex digits of the low 32 bits of its total size.
using System.IO;

namespace System.Management
{
    internal class ManagementObject
    {
        private string path;
        private string volumeSerialNumber;

        public ManagementObject(string path)
        {
            this.path = path;
        }

        public void Get()
        {
            string key = "deviceid=\"";
            int start = path.IndexOf(key) + key.Length;
            string drive = path.Substring(start, path.LastIndexOf(":\"") - start);

            volumeSerialNumber = ((uint)new DriveInfo(drive).TotalSize).ToString("X8");
        }

        public object this[string propertyName]
        {
            get { return propertyName == "VolumeSerialNumber" ? volumeSerialNumber : null; }
        }
    }
}
