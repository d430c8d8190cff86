/*
 * Reads the serial number of the disk the operating system runs from, through WMI: the
 * Win32_PhysicalMedia tags and serials, matched to the harddisk number in Win32_OperatingSystem's
 * Name. Dog2 feeds it into the registration code; PrisaLio's BLLAccountInformation calls it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnonoDog
{
    public static class FingerPrint
    {
        public static string GetSystemDiskNo()
        {
            var classp = new System.Management.ManagementClass("Win32_PhysicalMedia");
            var instances = classp.GetInstances();

            var diskDic = new Dictionary<string, string>();
            foreach (System.Management.ManagementObject LogicalMemory in instances)
            {
                // Tag is a device path such as \\.\PHYSICALDRIVE0, lowercased here; Dictionary.Add
                // throws if two tags are equal.
                var tag = LogicalMemory.Properties["Tag"].Value.ToString().ToLower().Trim();
                var serialNumber = (string)LogicalMemory.Properties["SerialNumber"].Value ?? string.Empty;
                serialNumber = serialNumber.Trim();
                diskDic.Add(tag, serialNumber);
            }

            classp = new System.Management.ManagementClass("Win32_OperatingSystem");
            instances = classp.GetInstances();
            var currentSysRunDisk = string.Empty;
            foreach (System.Management.ManagementObject LogicalMemory in instances)
            {
                // Name holds a device path such as \Device\Harddisk0\Partition2, which gives
                // harddisk0; with several instances the last one wins.
                currentSysRunDisk = System.Text.RegularExpressions.Regex.Match(LogicalMemory.Properties["Name"].Value.ToString().ToLower(), @"harddisk\d+").Value;
            }

            // The trailing digits of harddisk0 form the pattern physicaldrive0, which matches
            // \\.\physicaldrive0. If nothing matches, empty text is returned.
            var qq = diskDic.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.Key, "physicaldrive" + System.Text.RegularExpressions.Regex.Match(currentSysRunDisk, @"\d+$").Value));
            return qq.Any() ? qq.ElementAt(0).Value : "";
        }
    }
}
