/*
 * Binds nine functions of PicoInvoke.dll by ordinal (EntryPoint "#1" to "#9") rather than by
 * exported name, so each declaration depends on the DLL's export order. GetLastError turns the
 * DLL's last error into text. PicoIOSvc calls CreatePicoXface first, then the image, reboot, read
 * and write functions. The StringBuilder parameters are output buffers that the native side fills.
 */
using System;
using System.Web;
using System.Text;
using System.Runtime.InteropServices;

namespace PicoInterface
{
    sealed class PicoInvoke
    {
        [DllImport("PicoInvoke.dll", EntryPoint = "#1")]
        public static extern bool CreatePicoXface(string program_name);

        [DllImport("PicoInvoke.dll", EntryPoint = "#2")]
        public static extern bool GetCurrentImage(StringBuilder image_name_out);

        [DllImport("PicoInvoke.dll", EntryPoint = "#3")]
        public static extern int GetLastErrorCode();

        [DllImport("PicoInvoke.dll", EntryPoint = "#4")]
        public static extern int GetLastErrorMessage(StringBuilder message_out);

        [DllImport("PicoInvoke.dll", EntryPoint = "#5")]
        public static extern int ReadDevice(int address);

        [DllImport("PicoInvoke.dll", EntryPoint = "#6")]
        public static extern int ReadDeviceArray(int address, ushort[] data, int length);

        [DllImport("PicoInvoke.dll", EntryPoint = "#7")]
        public static extern bool Reboot(string image_name, bool run_linked);

        [DllImport("PicoInvoke.dll", EntryPoint = "#8")]
        public static extern int WriteDevice(int address, int data);

        [DllImport("PicoInvoke.dll", EntryPoint = "#9")]
        public static extern int WriteDeviceArray(int address, ushort[] data, int length);


        /// <summary>
        /// Builds readable error text from GetLastErrorMessage, showing the returned int as the
        /// error code.
        /// </summary>
        public static string GetLastError()
        {
            // Capacity and maximum capacity are both 1024, giving the native call a fixed-size
            // text buffer.
            StringBuilder msg = new StringBuilder(1024, 1024);
            int error = PicoInvoke.GetLastErrorMessage(msg);
            // The check is ordinal. A message ending in "Unknown error" collapses to the plain
            // "Unknown Error" and drops the code. Any other message becomes, for example, "Error
            // Code: 5" with the message on the next line.
            if (!msg.ToString().EndsWith("Unknown error", StringComparison.Ordinal))
            {
                return "Error Code: " + error.ToString() + "\n" + msg.ToString();
            }
            else return "Unknown Error";
        }
    }
}
