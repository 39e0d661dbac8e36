/*
 * Forwards spike, synapse, neuron backup and memory calls to IOSpikingNetwork, and clock control
 * to the FPGAInterface of the SNNHardware passed in. It also formats the active neurons and
 * changed synapses that IOSpikingNetwork collects into text reports. A spike batch is OpenSpikes,
 * any number of ReportSpike calls, then CloseSpikes.
 */
using System;
using System.Collections.Generic;
using RapidHDL;

namespace SNNHardwareInterface
{
    public class SNNHardwareInterface
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; InitializeMemory, StartClock and
        /// StopClock then throw NullReferenceException.
        /// </summary>
        private SNNHardware oRapidHardware;

        #region Public Functions
        public SNNHardwareInterface()
        {
        }

        public SNNHardwareInterface(SNNHardware poRapidHardware)
        {
            oRapidHardware = poRapidHardware;
        }

        public void ConnectSynapse(int piInput, int piNeuron, bool pbPotentiated)
        {
            IOSpikingNetwork.ConnectSynapse(piInput, piNeuron, pbPotentiated);
        }

        public void OpenSpikes()
        {
            // Both result lists are emptied before the batch opens, so reports read after
            // CloseSpikes do not include earlier batches.
            IOSpikingNetwork.ActiveNeurons.Clear();
            IOSpikingNetwork.Synapses.Clear();
            IOSpikingNetwork.OpenSpikes();
        }

        public void ReportSpike(int piInput)
        {
            IOSpikingNetwork.ReportSpike(piInput);
        }

        public void CloseSpikes()
        {
            IOSpikingNetwork.CloseSpikes();
        }

        private List<int> GetActiveNeurons() {

            return IOSpikingNetwork.ActiveNeurons;
        }

        public void BackupNeurons()
        {
            IOSpikingNetwork.BackupNeurons();
        }

        public void RestoreNeurons()
        {
            IOSpikingNetwork.RestoreNeurons();
            // ShowDialog is modal, so this method returns only after the delay dialog closes.
            FDelay oDelay = new FDelay();

            oDelay.SetupDelay(5, "Initialize", "Setting Up FPGA Memory");
            oDelay.ShowDialog(); 
        }

        public void InitializeMemory()
        {
            bool pbClock;
            // Remembers whether the clock was running, because the reset sequence starts it. If it
            // was stopped beforehand it is stopped again at the end; if it was running it is left
            // running.
            pbClock = oRapidHardware.FPGAInterface.IsClockRunning();
            oRapidHardware.FPGAInterface.Stop();
            oRapidHardware.FPGAInterface.Reset();
            oRapidHardware.FPGAInterface.StartClock();
            IOSpikingNetwork.StartRAMProgram();
            IOSpikingNetwork.MainReset();
            FDelay oDelay = new FDelay();

            oDelay.SetupDelay(45, "Initialize", "Initializing FPGA System Memory");
            oDelay.ShowDialog();            
            if (pbClock == false)
                oRapidHardware.FPGAInterface.Stop();
        }

        // End to end test of IO: injects test events and checks that the
        // background program picked each of them up.
        
        public bool IOTest()
        {
            int pi;
            IOSpikingNetwork.IOTestList.Clear();
            // Sends test values 1 to 20. The list is cleared first, so only this run's values are
            // counted.
            for (pi = 1; pi <= 20; pi++)
                IOSpikingNetwork.IOTest(pi);

            IOSpikingNetwork.CheckInputQ();
            int success = 0;

            for (pi=1;pi<=20;pi++)
            {
                if (IOSpikingNetwork.IOTestList.Contains(pi))
                    success++;
                else
                    System.Console.WriteLine("Didn't get "+pi.ToString()+".");
            }
            System.Console.WriteLine(success.ToString() + " found of " + 20.ToString());
            // Passes only when all 20 values were found; each missing value is printed.
            return (success == 20);

        }
        #endregion

        #region Controlling Hardware
        public bool SelfTest()
        {
            return true;
        }

        public List<Synapse> GetChangedSynapses()
        {
            return IOSpikingNetwork.Synapses;
        }

        public string ReportActiveNeurons()
        {
            string psReport = "";
            foreach (int pi in GetActiveNeurons())
            {
                // One line per active neuron; returns an empty string when none spiked.
                psReport += "Neuron Spiked - " + pi.ToString() + "\n";
            }
            return psReport;
        }
        public string ReportChangedSynapses()
        {
            string psReport = "";

            foreach (Synapse poSyn in GetChangedSynapses())
            {
                // Example line: input 10 to neuron 3, potentiated, gives "Synapse Change 10 -> 3
                // +".
                psReport += "Synapse Change " + poSyn.Input.ToString() + " -> " + poSyn.Neuron.ToString();
                if (poSyn.Potentiated == true)
                    psReport += " +";
                else
                    psReport += " -";
                psReport += "\n";
            }
            return psReport;
        }

        public void StartClock()
        {
            oRapidHardware.FPGAInterface.StartClock();
        }

        public void StopClock()
        {
            oRapidHardware.FPGAInterface.StopClock();
        }

        public int QueryFPGA(int piCode, int piData)
        {
            return IOSpikingNetwork.QueryFPGA(piCode, piData);
        }

        #endregion
    }
}
