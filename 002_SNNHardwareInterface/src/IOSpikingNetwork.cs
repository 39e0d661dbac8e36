/*
 * Static command gateway between the PC and the spiking network on the FPGA. Each command method
 * wraps one entry in an FPGABlock, posts it with IOInterface.PostFPGA, and then parses whatever
 * IOInterface.PacketsIn holds. ProcessInputQ decodes the reply packets by route into shared static
 * state: fired neurons, synapse records, IO-test echoes and the last query response. Nothing in
 * this class clears the lists, so they accumulate across calls until a caller empties them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RapidHDL;

namespace SNNHardwareInterface
{
    /// <summary>
    /// Event types sent to the SNN (PostFPGA route, header bits 24-29, read into QT). Routes 1-3,
    /// 60, 61 (FPGABlock, program load) and 25-27 (SNNTest queries) are taken.
    /// </summary>
    public enum FPGAIDIn { LOADPROGRAM = 4, QUERYSPIKES, CLOSESPIKES, CONNECTPOTENTIATED, CONNECTDEPRESSED, MAIN_RESET, IOTEST, SPIKE, BACKUPNEURONS, RESTORENEURONS }

    /// <summary>
    /// Reply tags (Route >> 2 = QT of an EQO_POST_WRITE); each is a LOAD_QT_C constant of SNN.rasm.
    /// </summary>
    public enum FPGAIDOut { SENDINPUT = 1, REPORTPOTENTIATED, REPORTDEPRESSED, REPORTFIRE, IORESPONSE, IOTEST }

    public static class IOSpikingNetwork
    {
        /// <summary>
        /// Neuron numbers from REPORTFIRE replies, in arrival order, with duplicates kept.
        /// </summary>
        public static List<int> ActiveNeurons = new List<int>();
        /// <summary>
        /// One Synapse per REPORTPOTENTIATED or REPORTDEPRESSED reply. The input field comes from
        /// the nearest earlier SENDINPUT packet in the same batch.
        /// </summary>
        public static List<Synapse> Synapses = new List<Synapse>();
        /// <summary>
        /// Data words from IOTEST replies, appended in arrival order.
        /// </summary>
        public static List<int> IOTestList = new List<int>();
        /// <summary>
        /// Data of the most recent IORESPONSE reply. QueryFPGA presets it so that a missing reply
        /// can be detected.
        /// </summary>
        public static uint Response; 

        public static void StartRAMProgram()
        {
            FPGABlock FPGAOut = new FPGABlock();
            // The command carries no address or data argument, so both are 0.
            FPGAOut.AddEntry(0,(int)FPGAIDIn.LOADPROGRAM,0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }

        public static void OpenSpikes()
        {
            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, (int)FPGAIDIn.QUERYSPIKES,0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }

        public static void CloseSpikes()
        {
            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, (int)FPGAIDIn.CLOSESPIKES,0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();

            // Waits 100 ms and then polls again, so replies that arrive after the close command
            // are still parsed into the lists.
            Thread.Sleep(100);
            CheckInputQ();
        }

        /// <summary>
        /// The input address goes in the address slot and the neuron number in the data slot;
        /// pbPotentiated alone selects between the two routes.
        /// </summary>
        public static void ConnectSynapse(int piInputAddress, int piNeuron, bool pbPotentiated)
        {
            FPGABlock FPGAOut = new FPGABlock();
            if (pbPotentiated)
                FPGAOut.AddEntry(piInputAddress, (int)FPGAIDIn.CONNECTPOTENTIATED, (uint)piNeuron, true);
            else
                FPGAOut.AddEntry(piInputAddress, (int)FPGAIDIn.CONNECTDEPRESSED, (uint)piNeuron, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }


        public static void MainReset()
        {
            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, (int)FPGAIDIn.MAIN_RESET,0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();


        }

        public static void IOTest(int piValue)
        {
            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, (int)FPGAIDIn.IOTEST, (uint)piValue, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }

        public static void ReportSpike(int piInputAddress)
        {

            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(piInputAddress, (int)FPGAIDIn.SPIKE, 0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }


        /// <summary>
        /// Runs an input transaction on IOInterface before parsing, whereas the command methods
        /// only parse packets that are already queued.
        /// </summary>
        public static void CheckInputQ()
        {
            IOInterface.InputTransaction(0);
            ProcessInputQ();
        }

        /// <summary>
        /// piCode is used as the raw route, so callers can send codes outside FPGAIDIn. Response is
        /// preset to -1, stored as 0xFFFFFFFF; if no IORESPONSE packet arrives in the polled batch,
        /// the cast back to int returns -1. A data word above int.MaxValue also comes back
        /// negative.
        /// </summary>
        public static int QueryFPGA(int piCode, int piData)
        {
            int liResponse;

            liResponse = -1;
            Response = (uint)liResponse;

            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, piCode, (uint)piData, true);
            IOInterface.PostFPGA(FPGAOut);
            CheckInputQ();

            return (int)Response;
        }

        public static void BackupNeurons()
        {
            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, (int)FPGAIDIn.BACKUPNEURONS, 0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }

        public static void RestoreNeurons()
        {
            FPGABlock FPGAOut = new FPGABlock();
            FPGAOut.AddEntry(0, (int)FPGAIDIn.RESTORENEURONS, 0, true);
            IOInterface.PostFPGA(FPGAOut);
            ProcessInputQ();
        }


        /// <summary>
        /// Walks the packets in queue order, so a report is paired with the last SENDINPUT before
        /// it. For example, [SENDINPUT 7, REPORTPOTENTIATED 3, REPORTDEPRESSED 5] yields synapses
        /// (7,3,true) and (7,5,false). Input starts at 0 on every call, so a report without an
        /// earlier SENDINPUT in the same batch gets input 0.
        /// </summary>
        private static void ProcessInputQ()
        {
            Synapse oSynapse;
            int Input, Output;


            if (IOInterface.PacketsIn.PacketCount > 0)
            {
                Input = 0;
                Output = 0;
                for (int PacketIndex = 0; PacketIndex < IOInterface.PacketsIn.PacketCount; PacketIndex++)
                {
                    Packet CurrentPacket = IOInterface.PacketsIn.Packets[PacketIndex];
                    switch (CurrentPacket.Route)
                    {
                        case (int)FPGAIDOut.SENDINPUT:
                            Input = (int)CurrentPacket.Data;
                            break;
                        
                        case (int)FPGAIDOut.REPORTPOTENTIATED:
                            Output = (int)CurrentPacket.Data;

                            oSynapse = new Synapse();
                            oSynapse.Input = Input;
                            oSynapse.Neuron = Output;
                            oSynapse.Potentiated = true;
                            Synapses.Add(oSynapse);
                            break;

                        case (int)FPGAIDOut.REPORTDEPRESSED:
                            Output = (int)CurrentPacket.Data;

                            oSynapse = new Synapse();
                            oSynapse.Input = Input;
                            oSynapse.Neuron = Output;
                            oSynapse.Potentiated = false;
                            Synapses.Add(oSynapse);
                            break;

                        case (int)FPGAIDOut.REPORTFIRE:
                            Output = (int)CurrentPacket.Data;
                            ActiveNeurons.Add(Output);
                            break;

                        case (int)FPGAIDOut.IORESPONSE:
                            Response = CurrentPacket.Data;
                            break;

                        case (int)FPGAIDOut.IOTEST:
                            IOTestList.Add((int)CurrentPacket.Data);
                            break;

                        default:
                            // Unknown routes are only logged; the packet is still dropped by the
                            // reset below.
                            Console.WriteLine(CurrentPacket.Route.ToString() + " is an unknown route!");
                            break;
                    }
                }
            }

            // Runs even when no packets were present, so every queued packet is consumed exactly
            // once, whether or not it was recognized.
            IOInterface.PacketsIn.Reset();

        }
    }
}
