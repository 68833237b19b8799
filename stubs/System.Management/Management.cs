// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException: only the
// members that HardwareInfo and BaseSystemInfo call, with the framework's signatures, answering
// from this machine (/proc, /sys and System.Net.NetworkInformation).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ObjectQuery
    {
        internal string ClassName;
    }

    public class SelectQuery : ObjectQuery
    {
        /// <summary>
        /// The condition and selectedProperties are ignored: every instance comes back with all the
        /// stub's properties, unlike WMI, which filters by the condition.
        /// </summary>
        public SelectQuery(string className, string condition, string[] selectedProperties)
        {
            ClassName = className;
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        public ObjectQuery Query { get; set; }

        public void Dispose()
        {
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(Query.ClassName);
        }
    }

    public class ManagementClass
    {
        private readonly string path;

        public ManagementClass(string path)
        {
            this.path = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(path);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> instances = new List<ManagementObject>();

        internal ManagementObjectCollection(string className)
        {
            // An unknown class name gives an empty collection here, where WMI throws
            // ManagementException.
            switch (className.Trim())
            {
                case "Win32_PhysicalMemory":
                    // WMI gives one instance per memory module with its installed capacity; this
                    // gives one instance from the MemTotal line in bytes. For example, "MemTotal:
                    // 16318584 kB" reversed gives kB and then 16318584, which is multiplied by
                    // 1024.
                    string total = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:")).Split(' ').Reverse().Skip(1).First();
                    Add("Capacity", ulong.Parse(total) * 1024);
                    break;
                case "Win32_Processor":
                    string[] ids = { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU part", "CPU revision" };
                    IEnumerable<string[]> fields = File.ReadAllLines("/proc/cpuinfo").TakeWhile(l => l.Trim() != "").Select(l => l.Split(new[] { ':' }, 2));
                    // Only the first processor block is read, and its fields are joined with '-'
                    // rather than forming WMI's hex ProcessorId.
                    Add("ProcessorId", string.Join("-", fields.Where(f => f.Length == 2 && ids.Contains(f[0].Trim())).Select(f => f[1].Trim())));
                    break;
                case "Win32_DiskDrive":
                    foreach (string disk in Directory.GetDirectories("/sys/block").Where(d => Directory.Exists(Path.Combine(d, "device"))))
                    {
                        string model = Path.Combine(disk, "device", "model");
                        Add("Model", File.Exists(model) ? File.ReadAllText(model).Trim() : Path.GetFileName(disk));
                    }
                    break;
                case "Win32_NetworkAdapterConfiguration":
                    foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    {
                        Add("IPEnabled", adapter.GetIPProperties().UnicastAddresses.Count > 0, "MacAddress", string.Join(":", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))));
                    }
                    break;
            }
        }

        private void Add(params object[] namesAndValues)
        {
            Dictionary<string, PropertyData> properties = new Dictionary<string, PropertyData>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                properties[(string)namesAndValues[i]] = new PropertyData(namesAndValues[i + 1]);
            }
            instances.Add(new ManagementObject(new PropertyDataCollection(properties)));
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(instances.GetEnumerator());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator instances;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator instances)
            {
                this.instances = instances;
            }

            public ManagementBaseObject Current
            {
                get { return instances.Current; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return instances.MoveNext();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject
    {
        internal ManagementBaseObject(PropertyDataCollection properties)
        {
            Properties = properties;
        }

        public PropertyDataCollection Properties { get; }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(PropertyDataCollection properties) : base(properties)
        {
        }
    }

    public class PropertyDataCollection
    {
        private readonly Dictionary<string, PropertyData> properties;

        internal PropertyDataCollection(Dictionary<string, PropertyData> properties)
        {
            this.properties = properties;
        }

        public PropertyData this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
