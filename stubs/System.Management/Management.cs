// Stands in for Windows WMI (System.Management): ManagementClass.GetInstances for Win32_Processor,
// Win32_PhysicalMedia and Win32_OperatingSystem, filled from /proc and /sys on Linux.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementClass
    {
        readonly string name;
        public ManagementClass(string path) { name = path; }

        public ManagementObjectCollection GetInstances()
        {
            switch (name)
            {
                case "Win32_Processor": return new ManagementObjectCollection(Linux.Processors());
                case "Win32_PhysicalMedia": return new ManagementObjectCollection(Linux.Disks().Select((d, i) => Linux.Media(d, i)));
                case "Win32_OperatingSystem": return new ManagementObjectCollection(new[] { Linux.OperatingSystem() });
                // An unknown class name throws ArgumentException in this stub, whereas
                // System.Management throws a ManagementException whose ErrorCode is InvalidClass.
                default: throw new ArgumentException("Invalid class " + name);
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        readonly List<ManagementObject> items;
        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects) { items = objects.ToList(); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class ManagementObject
    {
        internal ManagementObject(Dictionary<string, object> values) { Properties = new PropertyDataCollection(values); }
        public PropertyDataCollection Properties { get; private set; }
        public object this[string propertyName] { get { return Properties[propertyName].Value; } }
    }

    public class PropertyDataCollection
    {
        readonly Dictionary<string, object> values;
        internal PropertyDataCollection(Dictionary<string, object> v) { values = v; }
        public PropertyData this[string propertyName]
        {
            get
            {
                // A missing property throws ArgumentException here, whereas the real
                // PropertyDataCollection throws a ManagementException with the message "Not
                // found".
                if (!values.ContainsKey(propertyName)) throw new ArgumentException("Not found: " + propertyName);
                return new PropertyData(values[propertyName]);
            }
        }
    }

    public class PropertyData
    {
        internal PropertyData(object value) { Value = value; }
        public object Value { get; private set; }
    }

    static class Linux
    {
        // CPUID leaf 1 EDX bits as /proc/cpuinfo names them, bit 0 first ("-" = reserved).
        static readonly string[] EdxFlags = "fpu vme de pse tsc msr pae mce cx8 apic - sep mtrr pge mca cmov pat pse36 pn clflush - dts acpi mmx fxsr sse sse2 ss ht tm ia64 pbe".Split(' ');

        static string Read(string path)
        {
            try { return File.Exists(path) ? File.ReadAllText(path).Trim('\0', ' ', '\n') : null; } catch (Exception) { return null; }
        }

        // One instance per physical package, from the first /proc/cpuinfo block of each.
        internal static IEnumerable<ManagementObject> Processors()
        {
            var blocks = File.ReadAllText("/proc/cpuinfo").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries)
                .Select(b => b.Split('\n').Where(l => l.Contains(':')).GroupBy(l => l.Substring(0, l.IndexOf(':')).Trim())
                    .ToDictionary(g => g.Key, g => g.First().Substring(g.First().IndexOf(':') + 1).Trim()))
                .Where(b => b.ContainsKey("processor"));
            foreach (var b in blocks.GroupBy(b => b.ContainsKey("physical id") ? b["physical id"] : "0").Select(g => g.First()))
            {
                string v;
                string maxKhz = Read("/sys/devices/system/cpu/cpu" + b["processor"] + "/cpufreq/cpuinfo_max_freq");
                uint mhz = maxKhz != null ? uint.Parse(maxKhz) / 1000 : b.TryGetValue("cpu MHz", out v) ? (uint)double.Parse(v, Globalization.CultureInfo.InvariantCulture) : 0;
                // Only these five properties exist in this stub, while the real Win32_Processor
                // class has many more. Reading any other name throws in the indexer.
                yield return new ManagementObject(new Dictionary<string, object> {
                    { "UniqueId", null },
                    { "ProcessorId", ProcessorId(b) },
                    { "Name", b.TryGetValue("model name", out v) ? v : null },
                    { "Manufacturer", b.TryGetValue("vendor_id", out v) ? v : null },
                    { "MaxClockSpeed", mhz } });
            }
        }

        // As WMI gives it: CPUID leaf 1 EDX then EAX in hex, rebuilt from the flags and family/model/stepping.
        static string ProcessorId(Dictionary<string, string> b)
        {
            if (!b.ContainsKey("cpu family") || !b.ContainsKey("flags")) return null;
            int family = int.Parse(b["cpu family"]), model = int.Parse(b["model"]), stepping = int.Parse(b["stepping"]);
            int baseFamily = Math.Min(family, 15);
            uint eax = (uint)(stepping | (model & 0xF) << 4 | baseFamily << 8 | (family - baseFamily) << 20
                | (baseFamily == 6 || baseFamily == 15 ? (model >> 4) << 16 : 0));
            var flags = new HashSet<string>(b["flags"].Split(' '));
            uint edx = 0;
            for (int i = 0; i < 32; i++) if (flags.Contains(EdxFlags[i])) edx |= 1u << i;
            return edx.ToString("X8") + eax.ToString("X8");
        }

        // Physical disks are the /sys/block entries backed by a device, numbered in name order.
        internal static List<string> Disks()
        {
            return Directory.GetDirectories("/sys/block").Where(d => Directory.Exists(Path.Combine(d, "device")))
                .Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        internal static ManagementObject Media(string disk, int index)
        {
            string dir = "/sys/block/" + disk;
            string serial = Read(dir + "/serial") ?? Read(dir + "/device/serial");
            if (serial == null && File.Exists(dir + "/device/vpd_pg80"))
            {
                var page = File.ReadAllBytes(dir + "/device/vpd_pg80");   // SCSI unit serial page: 4-byte header, then ASCII
                if (page.Length > 4) serial = Text.Encoding.ASCII.GetString(page, 4, page.Length - 4).Trim('\0', ' ');
            }
            // Only Tag and SerialNumber are filled in, while the real Win32_PhysicalMedia class
            // has more properties.
            return new ManagementObject(new Dictionary<string, object> {
                { "Tag", @"\\.\PHYSICALDRIVE" + index }, { "SerialNumber", serial } });
        }

        // Name is "caption|system directory|device of the system partition", the device as
        // \Device\HarddiskN\PartitionP for the disk that holds "/" (empty when "/" is on no disk).
        internal static ManagementObject OperatingSystem()
        {
            string device = "";
            var root = File.ReadAllLines("/proc/self/mountinfo").Select(l => l.Split(' ')).LastOrDefault(f => f.Length > 4 && f[4] == "/");
            var disks = Disks();
            for (int n = 0; root != null && n < disks.Count && device == ""; n++)
            {
                string dir = "/sys/block/" + disks[n];
                if (Read(dir + "/dev") == root[2]) device = @"\Device\Harddisk" + n + @"\Partition0";
                foreach (var p in Directory.GetDirectories(dir).Where(p => Read(p + "/dev") == root[2] && File.Exists(p + "/partition")))
                    device = @"\Device\Harddisk" + n + @"\Partition" + Read(p + "/partition");
            }
            return new ManagementObject(new Dictionary<string, object> {
                { "Name", Read("/proc/sys/kernel/ostype") + " " + Read("/proc/sys/kernel/osrelease") + "|/|" + device } });
        }
    }
}
