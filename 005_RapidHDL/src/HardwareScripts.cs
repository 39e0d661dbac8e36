/*
 * Keeps a named, ordered set of hardware scripts and runs them one after another. Scripts are
 * stored by name, with a second map from registration position to name so they can also be reached
 * by number. DoScripts walks that numbering from a saved position, so a run stopped by a pause or
 * a failure can resume where it left off. The class also drives testbench writing and simulation
 * for every script and joins their transcripts.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class HardwareScripts
    {
        Dictionary<string, HardwareScript> dicHardwareScripts;
        /// <summary>
        /// Positions are 0, 1, 2 and so on in registration order; DoScripts and the integer indexer
        /// both go through this map.
        /// </summary>
        Dictionary<int, string> dicScriptIndex;
        RapidHardware oRapidHardware;

        /// <summary>
        /// Position of the script DoScripts runs next; it advances only when that script reports
        /// Completed.
        /// </summary>
        private int iCurrentIndex = 0;
        private bool bCompleted = false;
        private string sTranscript = "";
        private string sFullTranscript = "";

        public HardwareScripts(RapidHardware poRapidHardware)
        {
            this.oRapidHardware = poRapidHardware;
            this.dicHardwareScripts = new Dictionary<string, HardwareScript>();
            this.dicScriptIndex = new Dictionary<int, string>();
        }

        public HardwareScript NewScript(string psName)
        {
            // A name already in use returns the existing script unchanged, so RegisterScript is
            // reached only for new names and Dictionary.Add never sees a duplicate.
            if (this.dicHardwareScripts.ContainsKey(psName)) return this.dicHardwareScripts[psName];

            HardwareScript loHardwareScript = new HardwareScript(this.oRapidHardware, psName);
            this.RegisterScript(psName, loHardwareScript);
            return loHardwareScript;
        }

        public HardwareScript this[string psName]
        {
            get
            {
                if (this.dicHardwareScripts.ContainsKey(psName))
                    return this.dicHardwareScripts[psName];
                else
                    throw new Exception(psName + " does not exist as a hardware script");
            }
        }
        public HardwareScript this[int piIndex]
        {
            get
            {
                if (this.dicScriptIndex.ContainsKey(piIndex))
                    return this.dicHardwareScripts[this.dicScriptIndex[piIndex]];
                else
                    throw new Exception("Index " + piIndex.ToString() + " does not exist as a hardware script");
            }
        }

        private void RegisterScript(string psName, HardwareScript poHardwareScript)
        {
            this.dicHardwareScripts.Add(psName, poHardwareScript);
            // The new position is the current count, so the first script gets 0 and the second
            // gets 1.
            this.dicScriptIndex.Add(this.dicScriptIndex.Count, psName);
        }

        public Boolean Completed
        {
            get { return this.bCompleted; }
        }

        public  string CurrentScriptName
        {
            get
            {
                if (this.bCompleted) return "Completed";
                // With no scripts registered and the run not completed, this[iCurrentIndex] throws
                // because position 0 does not exist.
                return this[iCurrentIndex].Name;
            }
        }

        public HardwareScript CurrentScript
        {
            get
            {
                // Unlike CurrentScriptName, this returns null instead of throwing once the
                // position is past the last script.
                if (this.iCurrentIndex < this.dicHardwareScripts.Count) return this[iCurrentIndex];
                return null;
            }
        }

        public string Transcript
        {
            get { return this.sTranscript; }
        }

        public bool DoScripts()
        {
            return this.DoScripts(false);
        }

        public bool DoScripts(bool pbResume)
        {
            return this.DoScripts(pbResume, false);
        }
        public bool DoScripts(bool pbResume, bool pbNoPause)
        {
            this.sTranscript = "";
            // A fresh run, or a resume after everything finished, starts again at the first script
            // and clears the accumulated transcript; any other resume continues at iCurrentIndex.
            if ((!pbResume) || (this.bCompleted))
            {
                this.iCurrentIndex = 0;
                this.bCompleted = false;
                this.sFullTranscript = "";
            }
            while (iCurrentIndex < this.dicHardwareScripts.Count)
            {
                HardwareScript loHardwareScript = this[iCurrentIndex];
                bool success = loHardwareScript.DoScript(pbResume, pbNoPause);
                this.sFullTranscript = this.sFullTranscript + loHardwareScript.Transcript;
                // Transcript keeps only the latest script's output, while sFullTranscript collects
                // every script's output since the last restart.
                this.sTranscript = loHardwareScript.Transcript;

                if (success == false)
                {
                    // The position stays on the failed script, so DoScripts(true) runs that script
                    // again.
                    return false;
                }

                if (loHardwareScript.Completed == true)
                {
                    iCurrentIndex++;
                    if (iCurrentIndex >= this.dicHardwareScripts.Count)
                    {
                        bCompleted = true;
                        return (true);
                    }
                }

                // Without pbNoPause the call returns after a single DoScript, leaving a paused
                // script at the current position. With pbNoPause the loop continues, calling an
                // uncompleted script again or moving on to the next.
                if (pbNoPause == false)
                {
                    return (true);
                }
            }
            // This is reached only when no scripts are registered, and Completed then stays false.
            return (true);
        }

        public void WriteVerilogTestBenches()
        {
            int liIndex = 0;
            // The number passed here is a running count over dicHardwareScripts.Values, not a
            // lookup in dicScriptIndex.
            foreach (HardwareScript loHardwareScript in dicHardwareScripts.Values)
            {
                loHardwareScript.WriteVerilogTestBench(liIndex);
                loHardwareScript.WriteMachTA(liIndex);
                liIndex++;
            }
        }

        public string SimulateVerilogTestBenches()
        {
            int liIndex = 0;
            string lsTranscript = ""; 
            foreach (HardwareScript loHardwareScript in dicHardwareScripts.Values)
            {
                lsTranscript = lsTranscript + loHardwareScript.SimulateVerilogTestBench(liIndex);
                liIndex++;
            }
            return(lsTranscript.Trim());
        }

        public string SimulateSynthesisVerilogTestBenches()
        {
            int liIndex = 0;
            string lsTranscript = "";
            foreach (HardwareScript loHardwareScript in dicHardwareScripts.Values)
            {
                // Each script's synthesis testbench is written just before it is simulated, and
                // the transcripts are joined in the same pass.
                loHardwareScript.WriteSynthesisVerilogTestBench(liIndex);
                lsTranscript = lsTranscript + loHardwareScript.SimulateSynthesisVerilogTestBench(liIndex);
                liIndex++;
            }
            return (lsTranscript.Trim());
        }

    }
}
