using System;
using System.Text;
using System.Runtime.InteropServices;

namespace PicoInterface
{
    internal sealed class PicoInvoke
    {

        /// <summary>
        /// Create the initial interface.  This must be the first
        /// PICO function called.  It connects this Host application
        /// to the controlling Monitor and sets everything up.
        /// </summary>
        /// <param name="program_name">the name of this host program</param>
        /// <returns>True if an interface was created</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#1")]
        public static extern bool CreatePicoXface(string program_name);

        /// <summary>
        /// get a copy of the current FPGA's bit file name.
        /// </summary>
        /// <param name="image_name_out">the resulting name of the image</param>
        /// <returns>True if the name is successfully copied</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#2")]
        public static extern bool GetCurrentImage(StringBuilder image_name_out);

        /// <summary>
        /// get the most recent error code
        /// </summary>
        /// <returns>and int that represents the most recent error code</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#3")]
        public static extern int GetLastErrorCode();

        /// <summary>
        /// get the most recent error message into a string buffer.
        /// Success is the error code, but returns zero if the buffer
        /// is not large enough.
        /// </summary>
        [DllImport("PicoInvoke.dll", EntryPoint = "#4")]
        public static extern int GetLastErrorMessage(StringBuilder message_out);

        /// <summary>
        /// read an address in the design module of the prog
        /// </summary>
        /// <param name="address">the address of the device in
        /// the Xilinx chip</param>
        /// <returns>the value of the address of the design module as an
        /// int that will be 0-65535 in this case, negative is error</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#5")]
        public static extern int ReadDevice(int address);

        /// <summary>
        /// read arbitrarily long buffer from any Xilinx device,
        /// but no checking on address is performed in this library
        /// </summary>
        /// <param name="address">The Xilinx address</param>
        /// <param name="data">the data to read back into</param>
        /// <param name="length">the number of values to read</param>
        /// <returns>negative if error occurred</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#6")]
        public static extern int ReadDeviceArray(int address, ushort[]data, int length);

        /// <summary>
        /// Cause this program's image to be loaded into the Virtex.
        /// This technique should only be used for very small programs
        /// </summary>
        [DllImport("PicoInvoke.dll", EntryPoint = "#7")]
        public static extern bool Reboot(string image_name, bool run_linked);

        /// <summary>
        /// Write a single value to an address in the Virtex design module
        /// </summary>
        /// <param name="address">the target address in the design module</param>
        /// <param name="data">the 2-byte value to write</param>
        /// <returns>negative if error occurred</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#8")]
        public static extern int WriteDevice(int address, int data);

        /// <summary>
        /// Write an array to an arbitrary Virtex address.  Some device addresses
        /// are automatically incremented.  If the design is not running, this
        /// call will attempt to run it, and will return a negative numbet on error.
        /// </summary>
        /// <param name="address">The Device address to write to</param>
        /// <param name="data">the data values to write</param>
        /// <param name="length">the number of data values to write</param>
        /// <returns>negative number of failure</returns>
        [DllImport("PicoInvoke.dll", EntryPoint = "#9")]
        public static extern int WriteDeviceArray(int address, ushort[] data, int length);


        #region Methods

        /// <summary>
        /// reduce code clutter in the main program by
        /// doing several operations in one call.
        /// </summary>
        /// <returns>formatted error string with code and message</returns>
        public static string GetLastError()
        {
            // Capacity and maximum are both 1024, so the native call cannot grow the buffer; a
            // longer message makes it return zero.
            StringBuilder builder = new System.Text.StringBuilder(1024, 1024);
            int error = GetLastErrorMessage(builder);

            // A message ending in "Unknown error" is reported without its code.
            if (!builder.ToString().EndsWith("Unknown error", StringComparison.Ordinal))
            {
                return "Error Code: " + error + "\n" + builder;
            }
            else
                return "Unknown Error";
        }

        #endregion Methods


    }
}
