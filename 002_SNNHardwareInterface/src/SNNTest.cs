/*
 * Runs fixed scenarios against SNNHardwareInterface and decodes FPGA memory words into readable
 * text. ConnectionTest builds a small network and backs it up, and the spike tests send batches
 * through OpenSpikes, ReportSpike and CloseSpikes. ViewInputMemory and ViewNeuronMemory read one
 * word at a time with GetFPGAMemory, at offsets given by the constants, and follow flag bits to
 * walk linked or consecutive entries.
 */
using System;
using RapidHDL;


namespace SNNHardwareInterface
{
    public class SNNTest
    {
        private SNNHardwareInterface oInterface;
        /// <summary>
        /// Base offsets added to an index to form an FPGA memory address; I_MEM, PL_MEM and SB_MEM
        /// are the ones read here.
        /// </summary>
        private const int NT_MEM = 128;
        private const int IL_MEM = 256;
        private const int I_MEM = 524544;
        private const int PL_MEM = 1573120;
        private const int SB_MEM = 1704192;
        private const int MEM_END = 3801344;

        public SNNTest(SNNHardwareInterface poHardwareInterface)
        {
            oInterface = poHardwareInterface;
        }
        public void ConnectionTest()
        {
            int pi;
            // Inputs 0 to 8 get non-potentiated synapses to neurons 3 and 4. Inputs 10, 11 and 12
            // each get potentiated synapses to neurons 2, 3 and 4.
            for (pi = 0; pi < 9; pi++)
            {
                oInterface.ConnectSynapse(pi, 3, false);
                oInterface.ConnectSynapse(pi, 4, false);
            }
            oInterface.ConnectSynapse(10, 2, true);
            oInterface.ConnectSynapse(10, 3, true);
            oInterface.ConnectSynapse(10, 4, true);
            oInterface.ConnectSynapse(11, 3, true);
            oInterface.ConnectSynapse(11, 4, true);
            oInterface.ConnectSynapse(11, 2, true);
            oInterface.ConnectSynapse(12, 4, true);
            oInterface.ConnectSynapse(12, 2, true);
            oInterface.ConnectSynapse(12, 3, true);
            oInterface.ConnectSynapse(22, 2, true);
            oInterface.ConnectSynapse(23, 3, true);
            oInterface.ConnectSynapse(24, 4, true);
            oInterface.ConnectSynapse(1000000, 4, true);
            // BackupNeurons is called only after every connection has been made.
            oInterface.BackupNeurons();
        }

        public void NeuronDetectTest()
        {
            oInterface.OpenSpikes();
            oInterface.ReportSpike(10);
            oInterface.ReportSpike(23);
            oInterface.ReportSpike(24);
            oInterface.ReportSpike(12);
            oInterface.ReportSpike(11);
            oInterface.CloseSpikes();
            System.Console.Write(oInterface.ReportActiveNeurons());
        }

        public void OpenSpike()
        {
            oInterface.OpenSpikes();
        }

        /// <summary>
        /// Mixes connected inputs with ids that ConnectionTest never connects, such as 99 and 100.
        /// </summary>
        public void SendSpikes()
        {
            oInterface.ReportSpike(10);
            oInterface.ReportSpike(23);
            oInterface.ReportSpike(100);
            oInterface.ReportSpike(24);
            oInterface.ReportSpike(1);
            oInterface.ReportSpike(12);
            oInterface.ReportSpike(2);
            oInterface.ReportSpike(11);
            oInterface.ReportSpike(99);
            oInterface.ReportSpike(1000000);
        }

        public void CloseSpikes()
        {
            oInterface.CloseSpikes();
        }

        public void SpikeTest()
        {
            int pi;
            // Four identical batches, each opened and closed on its own.
            for (pi = 0; pi < 4; pi++)
            {
                oInterface.OpenSpikes();
                oInterface.ReportSpike(10);
                oInterface.ReportSpike(23);
                oInterface.ReportSpike(100);
                oInterface.ReportSpike(24);
                oInterface.ReportSpike(1);
                oInterface.ReportSpike(12);
                oInterface.ReportSpike(2);
                oInterface.ReportSpike(11);
                oInterface.ReportSpike(99);
                oInterface.ReportSpike(1000000);
                oInterface.CloseSpikes();
            }
        }

        public void LearnTest()
        {
            // The clock runs only while spikes are reported and is stopped before CloseSpikes.
            oInterface.StartClock();
            oInterface.OpenSpikes();
            oInterface.ReportSpike(10);
            oInterface.ReportSpike(23);
            oInterface.ReportSpike(100);
            oInterface.ReportSpike(1);
            oInterface.ReportSpike(12);
            oInterface.ReportSpike(2);
            oInterface.ReportSpike(11);
            oInterface.ReportSpike(99);
            oInterface.ReportSpike(1000000);
            oInterface.StopClock();
            oInterface.CloseSpikes();
        }

        public void SpikeSpeedTest()
        {
            RapidHDL.Timer oTimer = new Timer();
            oTimer.Start();
            oInterface.OpenSpikes();
            for (int pi = 0; pi < 1000000; pi++)
            {
                oInterface.ReportSpike(pi);
            }
            oInterface.CloseSpikes();
            oTimer.Stop();
            // The rate is the spike count divided by Timer.Duration; for example, a Duration of
            // 2.0 prints 500000.
            System.Console.WriteLine(((double)1000000 / oTimer.Duration).ToString() + " spikes IO per second");
        }

        public void IOTest()
        {
            oInterface.IOTest();
        }

        /// <summary>
        /// Reads the word at I_MEM plus the input number. If both top bits are clear, there is no
        /// entry and an empty string is returned. Bit 30 marks the input active. Bit 31 set means a
        /// list follows, and bits 0 to 19 give the index of its first word at PL_MEM.
        /// </summary>
        public string ViewInputMemory(int piInput)
        {
            string psNeurons = "";
            uint uiData = GetFPGAMemory(piInput + I_MEM);
            bool pbMore = false;
            uint uiIndex, uiWord;
            bool pbBreak;
            if ((uiData >> 30) == 0)
                return psNeurons;

            psNeurons = "Input " + piInput.ToString();
            pbMore = false;
            if (((uiData >> 30) & 0x01) != 0)
                pbMore = true;

            if (pbMore == true)
                psNeurons += " (active)";

            if (((uiData >> 31) & 0x01) == 0)
                return psNeurons + "\n";

            uiIndex = uiData & 0xfffff;

            uiWord = 0;
            pbBreak = false;
            // Each list word holds a neuron number in bits 0 to 7, a more flag in bit 31 and the
            // next index in bits 8 to 27. Example: a start word of 0x80000005 gives index 5. The
            // word 0x80000603 there prints 3 and moves to index 6. The word 0x00000004 at index 6
            // prints 4 and, with bit 31 clear, ends the walk.
            do
            {
                uiWord = GetFPGAMemory((int)uiIndex + PL_MEM);
                psNeurons += "\n     --> " + ((uiWord & 0xff)).ToString();
                pbBreak = false;
                if (((uiWord >> 31) & 0x01) != 0)
                    pbBreak = true;
                uiWord = uiWord >> 8;
                uiIndex = uiWord & 0xfffff;
            } while (pbBreak);
            return psNeurons + "\n";
        }
        public string ViewNeuronMemory(int piNeuron)
        {
            // Each neuron owns a block of 16384 words starting at neuron << 14, so neuron 3 starts
            // at 49152 plus SB_MEM.
            int piAddress = piNeuron << 14;
            uint uiData;
            bool pbBreak=true;
            string psString="";
            uint pi;
            int piData;
            // Scans consecutive words until one has both top bits clear. Only words with bit 30
            // set are printed: bits 0 to 19 as an input, bits 20 to 27 in braces, and bit 29 as
            // the sign. Example: 0x6030000C prints "-> 12  {3} +" and the scan continues.
            do
            {
                uiData = GetFPGAMemory(piAddress + SB_MEM);
                pbBreak = false;

                if ((uiData >> 30) != 0)
                    pbBreak = true;

                if (((uiData >> 30) & 0x01) != 0)
                {
                    if (psString == "")
                        psString = "Neuron " + piNeuron.ToString() + "\n";
                    pi = (uiData & 0xfffff);
                    psString += "                -> " + pi.ToString();
                    pi = (uiData >> 20) & 0xff;
                    psString += "  {" + pi.ToString() + "}";
                    if (((uiData >> 29) & 0x01) != 0)
                        psString += " +";
                    else
                        psString += " -";
                    psString += "\n";
                }
                piAddress++;
            } while (pbBreak);
            // Query codes 25, 26 and 27 are printed as NC, NT and NL, but only for a neuron with
            // at least one printed entry.
            if (psString != "")
            {
                piData = oInterface.QueryFPGA(25, piNeuron);
                psString += "          NC = " + piData.ToString() + "\n";
                piData = oInterface.QueryFPGA(26, piNeuron);
                psString += "          NT = " + piData.ToString() + "\n";
                piData = oInterface.QueryFPGA(27, piNeuron);
                psString += "          NL = " + piData.ToString() + "\n";
            }
            else
            {
                // A neuron with no printed entries must report zero for query code 26; otherwise
                // this throws.
                piData = oInterface.QueryFPGA(26, piNeuron);
                if (piData != 0)
                    throw new Exception("Bad threshold for neuron " + piNeuron.ToString());
            }
            return psString;
        }

        /// <summary>
        /// Reads one word by requesting a single address in a MemoryBlock and posting it. A failed
        /// post throws an exception naming the address instead of returning a value.
        /// </summary>
        private uint GetFPGAMemory(int piAddress)
        {
            MemoryBlock oblock = new MemoryBlock();
            oblock.RequestMemory(piAddress);
            if (IOInterface.PostMemory(ref oblock) == false)
                throw new Exception("Failed reading memory address "+piAddress.ToString());
            return oblock.ReturnMemory(piAddress);
        }

        public void QuickStart()
        {
            // Blocks on RestoreNeurons' modal delay dialog before returning.
            oInterface.RestoreNeurons();
        }
    }
}
