/*
 * Reads hardware and operating system details through WMI. Each method builds a ManagementClass
 * for one WMI class, walks its instances and copies string properties into out parameters. Every
 * out parameter starts as an empty string, so it stays empty when no instance qualifies. The
 * network lookup stops at the first IP-enabled adapter, while the other lookups keep the values of
 * the last instance seen. No state is shared, so the methods can be called in any order.
 */
using System;
using System.Management;

namespace JaltaVan.Utility
{
    /// <summary>
    /// 常用的函数
    /// </summary>
    public class ComUtil
    {
        /// <summary>
        /// 获取网卡硬件地址和IP地址
        /// </summary>
        /// <param name="IPAddress">The IP address.</param>
        /// <param name="MACAddress">The MAC address.</param>
        public static void GetNetWorkAddress(out string IPAddress, out string MACAddress)
        {

            IPAddress = "";
            MACAddress = "";

            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mc.GetInstances();

            foreach (ManagementObject mo in moc)
            {
                // Only IP-enabled adapters count. With several active adapters, enumeration order
                // decides which one is reported.
                if ((bool)mo["IPEnabled"] == true)
                {
                    MACAddress = mo["MacAddress"].ToString();
                    // IpAddress is an array, and only its first entry is kept.
                    IPAddress = ((System.Array)mo.Properties["IpAddress"].Value).GetValue(0).ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// 硬件设定读取
        /// </summary>
        /// <param name="SystemType">系统类型</param>
        /// <param name="TotalPhysicalMem">物理内存</param>
        public static void GetComputerSystem(out String SystemType, out String TotalPhysicalMem)
        {
            SystemType = "";
            TotalPhysicalMem = "";

            ManagementClass mc = new ManagementClass("Win32_ComputerSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            // Each instance overwrites the previous values, so the last instance's values are
            // returned.
            foreach (ManagementObject mo in moc)
            {
                SystemType = mo["SystemType"].ToString();
                TotalPhysicalMem = mo["TotalPhysicalMemory"].ToString();
            }
        }
        /// <summary>
        /// CPU类型读取
        /// </summary>
        /// <param name="CPUType"> CPU类型</param>
        public static void GetCPU(out string CPUType)
        {
            CPUType = "";

            ManagementClass mc = new ManagementClass("Win32_Processor");
            ManagementObjectCollection moc = mc.GetInstances();
            // On a machine reporting several processor instances, CPUType ends up holding the last
            // one's caption.
            foreach (ManagementObject mo in moc)
            {
                CPUType = mo["Caption"].ToString();
            }
        }

        /// <summary>
        /// OS名称读取
        /// </summary>
        /// <param name="OSType">OS名称</param>
        public static void GetOS(out string OSType)
        {
            OSType = "";

            ManagementClass mc = new ManagementClass("Win32_OperatingSystem");
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                OSType = mo["Caption"].ToString();
            }
        }
    }
}
