/*
 * Static wrappers over PicoInvoke. Control commands are built as binary strings whose low bits
 * tell the commands apart, converted to an int and written to BASE_ADDR. Block transfers use
 * IO_ADDR, and status is read from IO_STATUS_REG_ADDR.
 */
using System;
using System.Text;

namespace PicoInterface
{
    public class PicoIO
    {
        public const Int32 BASE_ADDR = 0xB000000;
        public const Int32 IO_ADDR = 0xB010000;
        public const Int32 IO_STATUS_REG_ADDR = 0xB000006;

        /// <summary>
        /// Returns the image name before and after rebooting into the given image, each followed by
        /// a newline. It returns an error text instead if the interface cannot be created or the
        /// first name comes back empty.
        /// </summary>
        public static string Attach(string sImageName)
        {
            string s = "";
            // Import the Dll
            StringBuilder sb = new StringBuilder(1024, 1024);

            if (PicoInvoke.CreatePicoXface("c:\\pico\\bin\\") == false)
            {
                return PicoInvoke.GetLastError();
            }

            PicoInvoke.GetCurrentImage(sb);
            if (sb.ToString().Length == 0) return "Error reading getting pico image file name \n" + PicoInvoke.GetLastError();
            s = s + sb.ToString() + "\n";
            PicoInvoke.Reboot(sImageName, true);
            // After the reboot, an empty name is reported only when GetCurrentImage also returns
            // false; otherwise the buffer is appended as it is.
            if (PicoInvoke.GetCurrentImage(sb) == false)
                if (sb.ToString().Length == 0) return "Error reading getting pico image file name \n" + PicoInvoke.GetLastError();
            s = s + sb.ToString() + "\n";
            return s;

        }

        public static void Reset()
        {
            PicoInvoke.WriteDevice(BASE_ADDR, 3);
        }

        public static void StopClock()
        {
            PicoInvoke.WriteDevice(BASE_ADDR, 0);
        }

        public static void StartClock()
        {
            // Same layout as the counted form: a 14-bit field, here 1024, followed by the suffix
            // 01.
            string s = RapidHDL.Conversion.IntToBinaryString(1024, 14) + "01";
            PicoInvoke.WriteDevice(BASE_ADDR, RapidHDL.Conversion.StringBinaryToInt(s));
        }

        /// <summary>
        /// Runs about the given number of cycles. Counts above 8191 become cycles/1600 writes of
        /// a 1600-cycle block, so the total is only approximate.
        /// </summary>
        public static void StartClock(int cycles)
        {
            // Counts up to 8191 go out in one write because cycles * 2 must fit the 14-bit field,
            // which holds at most 16383. Example: 10000 cycles gives 6 writes of 1600, 9600 in
            // all.
            Int32 loops = 1;
            if (cycles > 8191)
            {
                loops = cycles / 1600;
                cycles = 1600;
            }
            // Each write waits the milliseconds its cycles take, so the next block starts after it.
            double seconds = (cycles / 25.0 / 1000.0 / 1000.0);
            int milliseconds = (int)(seconds * 1000.0);
            // The increment keeps the sleep at 1 ms or more: for 1600 cycles the computed time is
            // 0.000064 s, which truncates to 0 ms.
            milliseconds++;
            string s1 = RapidHDL.Conversion.IntToBinaryString(cycles * 2, 14) + "01";
            for (int j = 0; j < loops; j++)
            {
                PicoInvoke.WriteDevice(BASE_ADDR, RapidHDL.Conversion.StringBinaryToInt(s1));
                System.Threading.Thread.Sleep(milliseconds);
            }
        }

        public static void WriteData(int value)
        {
            string s = RapidHDL.Conversion.IntToBinaryString(value, 13) + "100";
            PicoInvoke.WriteDevice(BASE_ADDR, RapidHDL.Conversion.StringBinaryToInt(s));
        }

        public static void StoreAddress(int addr)
        {
            string s = RapidHDL.Conversion.IntToBinaryString(addr, 13) + "000";
            PicoInvoke.WriteDevice(BASE_ADDR, RapidHDL.Conversion.StringBinaryToInt(s));
        }

        public static int Read(int addr)
        {
            // The read command is written first, and ReadDevice on the same address then returns
            // the result.
            string s = RapidHDL.Conversion.IntToBinaryString(addr, 14) + "10";
            PicoInvoke.WriteDevice(BASE_ADDR, RapidHDL.Conversion.StringBinaryToInt(s));
            return PicoInvoke.ReadDevice(BASE_ADDR);
        }

        public static int ReadIOStatusReg()
        {
            return PicoInvoke.ReadDevice(IO_STATUS_REG_ADDR);
        }

        public static void WriteArray(UInt16[] data, Int32 length)
        {
            PicoInvoke.WriteDeviceArray(IO_ADDR, data, length);
        }

        public static void ReadArray(UInt16[] data, Int32 length)
        {
            PicoInvoke.ReadDeviceArray(IO_ADDR, data, length);
        }

    }


}
