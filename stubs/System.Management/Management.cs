// Stand-in for Windows Management Instrumentation (System.Management), which Mono does not
// implement. It holds only the members that src/Security/Class1.cs calls, and answers the four
// WMI classes that code asks for from this machine's own files:
//   Win32_NetworkAdapter.MACAddress   /sys/class/net/*/address, upper case, all-zero ones left out
//   Win32_Processor.ProcessorId       /proc/cpuinfo: the identifying fields of its first processor
//   Win32_PhysicalMedia.SerialNumber  /sys/block/*/serial
//   Win32_BIOS.SerialNumber           /sys/class/dmi/id/product_serial
// A query is answered with the instances of the class named after FROM; its WHERE clause is not
// evaluated. A class whose source is absent or empty has no instances.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class WqlObjectQuery : ObjectQuery
    {
        public WqlObjectQuery(string queryString) : base(queryString)
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly ObjectQuery _Query;

        public ManagementObjectSearcher(string queryString) : this(new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ObjectQuery query)
        {
            _Query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match loFrom = Regex.Match(_Query.QueryString, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase);
            return new ManagementClass(loFrom.Groups[1].Value).GetInstances();
        }
    }

    public class ManagementClass
    {
        /// <summary>
        /// The one property that each answered class carries, and where its values come from.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<string, Func<IEnumerable<string>>>> _Sources =
            new Dictionary<string, KeyValuePair<string, Func<IEnumerable<string>>>>(StringComparer.OrdinalIgnoreCase)
            {
                { "Win32_NetworkAdapter", Source("MACAddress", () => ReadEach("/sys/class/net", "address")
                    .Select(lcMac => lcMac.ToUpperInvariant()).Where(lcMac => lcMac.Trim('0', ':') != "")) },
                { "Win32_Processor", Source("ProcessorId", ReadProcessorId) },
                { "Win32_PhysicalMedia", Source("SerialNumber", () => ReadEach("/sys/block", "serial")) },
                { "Win32_BIOS", Source("SerialNumber", () => new[] { Read("/sys/class/dmi/id/product_serial") }) },
            };

        private readonly string _ClassName;

        public ManagementClass(string path)
        {
            _ClassName = path;
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> loItems = new List<ManagementObject>();
            KeyValuePair<string, Func<IEnumerable<string>>> loSource;
            if (_Sources.TryGetValue(_ClassName, out loSource))
            {
                foreach (string lcValue in loSource.Value().Where(lcValue => lcValue != ""))
                {
                    loItems.Add(new ManagementObject(loSource.Key, lcValue));
                }
            }
            return new ManagementObjectCollection(loItems);
        }

        private static KeyValuePair<string, Func<IEnumerable<string>>> Source(string pcProperty, Func<IEnumerable<string>> poValues)
        {
            return new KeyValuePair<string, Func<IEnumerable<string>>>(pcProperty, poValues);
        }

        private static string Read(string pcFile)
        {
            try
            {
                return File.Exists(pcFile) ? File.ReadAllText(pcFile).Trim() : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// The named file of every folder below pcFolder, in name order.
        /// </summary>
        private static IEnumerable<string> ReadEach(string pcFolder, string pcFile)
        {
            if (!Directory.Exists(pcFolder))
            {
                return new string[0];
            }
            return Directory.GetDirectories(pcFolder).OrderBy(lcDir => lcDir, StringComparer.Ordinal)
                .Select(lcDir => Read(Path.Combine(lcDir, pcFile)));
        }

        /// <summary>
        /// The model-identifying fields of the first processor (x86 or Arm), joined by '-'.
        /// </summary>
        private static IEnumerable<string> ReadProcessorId()
        {
            string[] laKeys = { "vendor_id", "cpu family", "model", "stepping",
                "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };
            Dictionary<string, string> loFields = new Dictionary<string, string>();
            foreach (string lcLine in Read("/proc/cpuinfo").Split('\n'))
            {
                int liColon = lcLine.IndexOf(':');
                if (liColon > 0)
                {
                    string lcKey = lcLine.Substring(0, liColon).Trim();
                    if (!loFields.ContainsKey(lcKey))
                    {
                        loFields[lcKey] = lcLine.Substring(liColon + 1).Trim();
                    }
                }
            }
            return new[] { string.Join("-", laKeys.Where(loFields.ContainsKey).Select(lcKey => loFields[lcKey])) };
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _Items;

        internal ManagementObjectCollection(List<ManagementObject> poItems)
        {
            _Items = poItems;
        }

        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        internal ManagementObject(string pcProperty, string pcValue)
        {
            Properties = new PropertyDataCollection(pcProperty, pcValue);
        }

        public PropertyDataCollection Properties { get; }

        public object this[string propertyName]
        {
            get { return Properties[propertyName].Value; }
        }
    }

    public class PropertyDataCollection
    {
        private readonly string _Name;
        private readonly string _Value;

        internal PropertyDataCollection(string pcName, string pcValue)
        {
            _Name = pcName;
            _Value = pcValue;
        }

        /// <summary>
        /// A property that the stand-in does not carry reads as null.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get { return new PropertyData(string.Equals(propertyName, _Name, StringComparison.OrdinalIgnoreCase) ? _Value : null); }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object poValue)
        {
            Value = poValue;
        }

        public object Value { get; }
    }
}
