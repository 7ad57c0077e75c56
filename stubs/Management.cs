// Stand-in for System.Management's WMI, which Mono does not implement: compiled into the library
// off Windows, it answers the Win32_OperatingSystem query with this machine's name.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal class ManagementObjectSearcher
    {
        readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public IEnumerable<ManagementObject> Get()
        {
            if (_query == "SELECT * FROM Win32_OperatingSystem")
                yield return new ManagementObject();
        }
    }

    internal class ManagementObject
    {
        public object GetPropertyValue(string propertyName)
        {
            if (propertyName != "Caption")
                return null;
            return File.ReadLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
        }
    }
}
