using System;
using System.Web;
using System.Web.Services;
using PicoInterface;
using RapidHDL;
using System.Text;


namespace PicoInvokeWebSvc
{
    /// <summary>
    /// Each command below is one WriteDevice of a binary word to BASE_ADDR, and the trailing bits
    /// differ per command ("01" clock, "10" read, "100" data, "000" address) with the value in the
    /// bits above. Array transfers use IO_ADDR instead.
    /// </summary>
    [WebService(Namespace = "http://fpga-server.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class PicoIOSvc : System.Web.Services.WebService
    {

        public const int BASE_ADDR = 0xB000000;
        public const int IO_ADDR = 0xB010000;
        public const int IO_STATUS_REG_ADDR = 0xB000006;

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        [WebMethod]
        public string Attach(string sImageName)
        {
            string sRet = "";
            StringBuilder image_filename = new StringBuilder(1024, 1024);
			// the installation directory is passed to the create function, i.e. "C:\\Pico\\bin"
            if (!PicoInvoke.CreatePicoXface(@"c:\pico\bin\"))
            {
                return PicoInvoke.GetLastError();
            }
            else
            {
                PicoInvoke.GetCurrentImage(image_filename);
                // An empty name after the first query is treated as failure, before any reboot is
                // tried.
                if (image_filename.ToString().Length == 0) return "Error reading getting pico image file name \n" + PicoInvoke.GetLastError();
                sRet += image_filename.ToString() + "\n";
                // Reboot's result is not checked here; the second query reports the image after
                // the reboot, so the return holds the image before and after, one per line.
                PicoInvoke.Reboot(sImageName, true);
                // An error is returned only when the call reports failure and the buffer is empty.
                if (!PicoInvoke.GetCurrentImage(image_filename)) if(image_filename.ToString().Length==0) return "Error reading getting pico image file name \n" + PicoInvoke.GetLastError();
                sRet += image_filename.ToString() + "\n";
                return sRet;
            }
        }


		//--------------------------- BASE ADDRESSES -----------------------------
        [WebMethod]
        public void Reset()
        {// reset operation
            PicoInvoke.WriteDevice(BASE_ADDR, 3);
        }

        [WebMethod]
        public void StopClock()
        {// stop clock
            PicoInvoke.WriteDevice(BASE_ADDR, 0); //0 0x00
        }

        [WebMethod]
        public void StartClock()
        {// just start the clock
            // 1024 in 14 bits followed by "01" gives 0b0001000000000001, which is 4097 (1024 << 2
            // | 1).
            string s = Conversion.IntToBinaryString(1024, 14) + "01"; //I thought 0x1 should have been enough but I must be missing something
            PicoInvoke.WriteDevice(BASE_ADDR, Conversion.StringBinaryToInt(s));
        }

        [WebMethod]
        public void StartClockCycles(int cycles)
        { //start the clock for n cycles  -- assumes 25 MHz clock 
            int loop = 1;
            // The 14-bit field holds cycles*2, so at most 8191 cycles fit (16382). Larger counts
            // run as cycles/1600 bursts of 1600; e.g. 10000 runs 6 bursts, 9600 cycles.
            if (cycles > 8191)
            {
                loop = cycles / 1600;
                cycles = 1600;
            }

            //determine how long the clock should run
            double waitfor = cycles / 25.0 / 1000000;
            // For 0 to 8191 cycles the run is under 1 ms (8191 at 25 MHz is about 328 µs), so this
            // is 0 and the sleep below is 1 ms.
            int milliseconds = (int)(waitfor * 1000);
            // get some additional time to make sure that the PICO writes the needed addresses before the clock starts
            milliseconds++;

            
            // E.g. 1600 cycles: 3200 << 2 | 1 = 12801.
            string s = Conversion.IntToBinaryString(cycles*2, 14) + "01"; //I thought 0x1 should have been enough but I must be missing something

            for (int i = 0; i < loop; i++)
            {
                PicoInvoke.WriteDevice(BASE_ADDR, Conversion.StringBinaryToInt(s));
                System.Threading.Thread.Sleep(milliseconds);
            }
        }


		//--------- Write Read DATA AND ADDRESS WITHOUT INCREMENTING THE DATASTORE ADDRESS
        [WebMethod]
        public void WriteData(int value)
        {
            // Only the low 13 bits of value are kept; e.g. 5 becomes 5 << 3 | 4 = 44.
            string vs = Conversion.IntToBinaryString(value, 13) + "100";
            PicoInvoke.WriteDevice(BASE_ADDR, Conversion.StringBinaryToInt(vs));
        }

        [WebMethod]
        public void StoreAddress(int addr)
        {
            // Low 13 bits of addr shifted left by 3; e.g. addr 5 gives 40.
            string vs = Conversion.IntToBinaryString(addr, 13) + "000";
            PicoInvoke.WriteDevice(BASE_ADDR, Conversion.StringBinaryToInt(vs));
        }

        [WebMethod]
        public int Read(int addr)
        {
            string s = Conversion.IntToBinaryString(addr, 14) + "10";
            // The read command must be written first; ReadDevice then returns the value for addr.
            PicoInvoke.WriteDevice(BASE_ADDR, Conversion.StringBinaryToInt(s));
            return PicoInvoke.ReadDevice(BASE_ADDR);

        }

        [WebMethod]
        public int ReadIOStatusReg()
        {
            return PicoInvoke.ReadDevice(IO_STATUS_REG_ADDR);
        }


        //--------------------------- ARRAY TRANSFERS -----------------------------
        [WebMethod]
        public void WriteArray(string sArrayString)
        {
            // Input is comma-separated decimal values from 0 to 65535; an empty entry or
            // out-of-range value makes ushort.Parse throw before anything is written.
            ushort[] data = Array.ConvertAll(sArrayString.Split(','), ushort.Parse);
            PicoInvoke.WriteDeviceArray(IO_ADDR, data, data.Length);
        }

        [WebMethod]
        public string ReadArray(int length)
        {
            // Values come back as comma-separated decimal; a negative length throws when the array
            // is allocated.
            ushort[] data = new ushort[length];
            PicoInvoke.ReadDeviceArray(IO_ADDR, data, length);
            return String.Join(",", data);
        }

    }
}
