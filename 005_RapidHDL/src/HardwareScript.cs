/*
 * Keeps a clock-ordered list of scripted commands for a RapidHardware design and uses it in three
 * ways. DoScript runs the commands against the in-process system, steps its clock between them and
 * collects a transcript. WriteVerilogTestBench turns the same list into a Verilog bench plus file
 * lists for simulators. WriteMachTA turns it into a plot script and a clocked vector table. The
 * Script Interface methods only build command objects and pass them to AddScript, which keys them
 * by schedule time in a sorted dictionary, so each consumer sees them in time order whatever order
 * they were added in. DoScript keeps its position between calls in dLastClock and bCompleted,
 * which lets a paused run resume.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class HardwareScript
    {
        /// <summary>
        /// Commands keyed by schedule time. SortedDictionary keeps keys ascending, so each foreach
        /// below walks them in time order; AddScript keeps the keys unique.
        /// </summary>
        SortedDictionary<double, HWScriptCommand> dicScript;
        /// <summary>
        /// Clock time DoScript has reached. Zero means no run is in progress: a resume request
        /// while it is zero starts over, and an ERROR: result sets it back to zero.
        /// </summary>
        double dLastClock = 0;
        /// <summary>
        /// Text from the latest DoScript call; each call replaces it rather than appending to it.
        /// </summary>
        string sTranscript;
        /// <summary>
        /// Set only when DoScript walks every command; a resume request after that starts from the
        /// beginning.
        /// </summary>
        bool bCompleted = false;
        RapidHardware oRapidHardware;
        string sName;

        /// <summary>
        /// When true, DoScript skips SystemControl.Reset and the Verilog bench leaves RESET_I low
        /// instead of pulsing it.
        /// </summary>
        bool bNoReset = false;
        public bool NoReset
        {
            get { return bNoReset; }
            set { bNoReset = value; }

        }
        public HardwareScript(RapidHardware poRapidHardware, string psName)
        {
            oRapidHardware = poRapidHardware;
            dicScript = new SortedDictionary<double, HWScriptCommand>();

            sName = psName;

        }

        #region Script Interface
        /// <summary>
        /// Each Script Interface method builds one command for the given clock and files it under
        /// the command's own ScheduleTime rather than piClockTime, so the command class decides
        /// where it sorts among others at the same clock.
        /// </summary>
        public void SignalOut(int piClockTime, string psSignalSourceName, string psValue, SignalFormat peSignalFormat)
        {
            HWScriptSignalOut oSignalOut = new HWScriptSignalOut(oRapidHardware, piClockTime, psSignalSourceName, psValue, peSignalFormat);
            AddScript(oSignalOut.ScheduleTime, oSignalOut);
        }
        public void SignalOut(int piClockTime, string psSignalSourceName, string psValue)
        {
            HWScriptSignalOut oSignalOut = new HWScriptSignalOut(oRapidHardware, piClockTime, psSignalSourceName, psValue);
            AddScript(oSignalOut.ScheduleTime, oSignalOut);
        }
        public void SignalCheck(int piClockTime, string psSignalViewName, string psValue, SignalFormat peSignalFormat)
        {
            HWScriptSignalCheck oSignalCheck = new HWScriptSignalCheck(oRapidHardware, piClockTime, psSignalViewName, psValue, peSignalFormat);
            AddScript(oSignalCheck.ScheduleTime, oSignalCheck);
        }
        public void SignalCheck(int piClockTime, string psSignalViewName, string psValue)
        {
            HWScriptSignalCheck oSignalCheck = new HWScriptSignalCheck(oRapidHardware, piClockTime, psSignalViewName, psValue);
            AddScript(oSignalCheck.ScheduleTime, oSignalCheck);
        }
        public void SignalView(int piClockTime, string psSignalViewName, SignalFormat peSignalFormat, string psFilterValue)
        {
            HWScriptSignalView oSignalView = new HWScriptSignalView(oRapidHardware, piClockTime, psSignalViewName, peSignalFormat, psFilterValue);
            AddScript(oSignalView.ScheduleTime, oSignalView);
        }
        public void SignalView(int piClockTime, string psSignalViewName, SignalFormat peSignalFormat)
        {
            HWScriptSignalView oSignalView = new HWScriptSignalView(oRapidHardware, piClockTime, psSignalViewName, peSignalFormat);
            AddScript(oSignalView.ScheduleTime, oSignalView);
        }
        public void SignalView(int piClockTime, string psSignalViewName)
        {
            HWScriptSignalView oSignalView = new HWScriptSignalView(oRapidHardware, piClockTime, psSignalViewName);
            AddScript(oSignalView.ScheduleTime, oSignalView);
        }
        public void Echo(int piClockTime, string psMessage)
        {
            HWScriptEcho oEcho = new HWScriptEcho(oRapidHardware, piClockTime, psMessage);
            AddScript(oEcho.ScheduleTime, oEcho);
        }
        public void Pause(int piClockTime)
        {
            HWScriptPause oPause = new HWScriptPause(oRapidHardware, piClockTime);
            AddScript(oPause.ScheduleTime, oPause);
        }

        #endregion

        #region Write Test Bench
        /// <summary>
        /// Bumps the key by 1e-7 until it is free, so commands sharing a time keep the order they
        /// were added in: three commands at 5.0 get keys 5.0, 5.0000001 and 5.0000002. The bump
        /// vanishes under the (int) cast in DoScript and Convert.ToInt32 in WriteMachTA, so bumped
        /// commands still count as the same clock.
        /// </summary>
        public void AddScript(double pdScheduleTime, HWScriptCommand poCommand)
        {
            double ddLoop = pdScheduleTime;
            while (dicScript.ContainsKey(ddLoop))
                ddLoop = ddLoop + .0000001;

            dicScript.Add(ddLoop, poCommand);
        }
        /// <summary>
        /// Writes TEST_BENCH.v plus a .scr file list and a msim.do command file; piIdx above 0 adds
        /// a suffix so several scripts do not overwrite each other.
        /// </summary>
        public void WriteVerilogTestBench(int piIdx)
        {
            ScriptHelper oScript = new ScriptHelper(oRapidHardware);
            // Both counts have one subtracted, so the check below returns when sources and views
            // together number two or fewer.
            int iSourceCount = oRapidHardware.SystemInterface.SignalSources.Count - 1;
            int iViewCount = oRapidHardware.SystemInterface.SignalViews.Count - 1;

            if ((iSourceCount + iViewCount) <= 0)
                return;
            if (oRapidHardware.Settings.UseFIFO || (oRapidHardware.Settings.UseSDRAM) || (oRapidHardware.Settings.UseTestBus))
                return; // can't simulate so don't bother

            // Index 0 keeps the bare name; index 3 gives TEST_BENCH_3.
            String sTestBenchName = "TEST_BENCH";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" + piIdx.ToString();
            oScript.NewFile(sTestBenchName + ".v");
            // The script delays are fractions of a half clock, so they need a precision finer
            // than the default 1s/1s, which would round them onto the clock edges.
            oScript.WriteLine("`timescale 1ns/1ps");
            oScript.WriteLine("module " + sTestBenchName + ";");
            oScript.BlankLine();

            /////////////////////////////////////////////////////
            //  Signal defs
            /////////////////////////////////////////////////////
            String s = "";

            // A reg for each source the bench drives and a wire for each view it watches. IsIOTest
            // signals are left out here, and also from the port list, the dumps and the initial
            // values.
            s = oScript.BuildString(s, "reg CLK_I;", 1);
            if (oRapidHardware.Settings.UseReset)
            {
                s = oScript.BuildString(s, "reg RESET_I;", 1);
            }
            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSignalSource.IsIOTest)
                    s = oScript.BuildString(s, "reg " + oScript.VerilogVector(oSignalSource.NameHDL, oSignalSource.Width) + ";", 1);
            }
            foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oSignalView.IsIOTest)
                    s = oScript.BuildString(s, "wire " + oScript.VerilogVector(oSignalView.NameHDL, oSignalView.Width) + ";", 1);
            }

            oScript.WriteLine(s);
            oScript.BlankLine();
            oScript.BlankLine();




            /////////////////////////////////////////////////////
            //  Instantiate Top Level
            /////////////////////////////////////////////////////


            oScript.WriteLine("TOP top");
            // Named port connections to the TOP module. Every entry ends with a comma, so the end
            // of the built string is trimmed once the last entry is added.
            s = "(";
            s = oScript.BuildString(s, ".CLK_I(CLK_I),", 1);
            if (oRapidHardware.Settings.UseReset)
                s = oScript.BuildString(s, ".RESET_I(RESET_I),", 1);
            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSignalSource.IsIOTest)
                    s = oScript.BuildString(s, "." + oSignalSource.NameHDL + "(" + oSignalSource.NameHDL + "),", 1);
            }
            foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oSignalView.IsIOTest)
                {
                    NodeVector vNodes = oSignalView.GetTopLevelComponentOutput();
                    s = oScript.BuildString(s, "." + oSignalView.NameHDL + "(" + oSignalView.NameHDL + "),", 1);

                }
            }
            s = oScript.RemoveStringEnding(s, 1);
            oScript.WriteLine(s);
            oScript.WriteLine(" );");
            oScript.BlankLine();


            /////////////////////////////////
            // Clock
            oScript.WriteLine("always begin");
            // CLK_I flips every time unit, so one clock period is 2 units; this is why script
            // clock times are doubled when delays are written below.
            oScript.WriteLine("#1 CLK_I = !CLK_I;", 1);
            oScript.WriteLine("end");
            oScript.BlankLine();


            /////////////////////////////////
            // View Bus's
            oScript.WriteLine("initial begin");
            // The dump file is named after the bench, so benches with different indexes keep
            // separate waveforms.
            oScript.WriteLine("$dumpfile(\"" + sTestBenchName + ".vcd\");", 1);
            oScript.WriteLine("$dumpvars(0,CLK_I);", 1);

            if (oRapidHardware.Settings.UseReset)
                oScript.WriteLine("$dumpvars(0,RESET_I);", 1);
            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSignalSource.IsIOTest)
                {
                    oScript.WriteLine("$dumpvars(0," + oSignalSource.NameHDL + ");", 1);
                }
            }
            foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oSignalView.IsIOTest)
                {
                    oScript.WriteLine("$dumpvars(0," + oSignalView.NameHDL + ");", 1);
                }
            }

            /////////////////////////////////
            // Initialize Input Signals
            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSignalSource.IsIOTest)
                {
                    // Each source starts at its current value, written as a Verilog binary literal
                    // of its width; a 4-bit source holding 0101 gives 4'b0101.
                    oScript.WriteLine(oSignalSource.NameHDL + "=" + oSignalSource.Width.ToString() + "'b" + oSignalSource.ValueAsString + ";", 1);
                }
            }

            /////////////////////////////////
            //  Basic Clock Generation
            oScript.WriteLine("CLK_I=1;", 1);
            // Time units used by the reset pulse before the script lines start; added to the run
            // length in msim.do.
            double dStartingTime = 0;
            if (oRapidHardware.Settings.UseReset)
            {
                oScript.WriteLine("RESET_I=0;", 1);
                if (!bNoReset)
                {
                    // Reset rises after 2 units and falls 8 units later, 10 units or five clocks
                    // in all. These delays come before the script lines because an initial block
                    // executes its statements in order.
                    oScript.WriteLine("#2 RESET_I=1;", 1);
                    oScript.WriteLine("#8 RESET_I=0;", 1);
                    dStartingTime = 10;
                }
            }

            /////////////////////////////////
            // Output Script
            double dPriorClock = 0;
            // Each written line waits for the gap since the previous written command, doubled into
            // time units: keys 3 and 5 give #6 and then #4. A key at or below the last written
            // time, such as a negative key at the start, gets no delay.
            foreach (KeyValuePair<double, HWScriptCommand> kvp in dicScript)
            {
                double dClockDelta = (kvp.Key) - dPriorClock;
                String sTimer = "";
                if (dClockDelta > 0)
                {
                    sTimer = "#" + (dClockDelta * 2).ToString() + " ";
                }
                HWScriptCommand oScriptCommand = kvp.Value;
                String sResult = oScriptCommand.ToVerilog();
                // Commands with no Verilog form return an empty string and are left out of the
                // bench; their delay goes to the next line written.
                if (sResult != "")
                {
                    oScript.WriteLine(sTimer + sResult + ";", 1);
                    // dPriorClock also feeds the run length computed for msim.do.
                    dPriorClock = kvp.Key;
                }
            }


            // $finish ends the simulation right after the last scripted command.
            oScript.WriteLine("$finish();", 1);
            oScript.WriteLine("end");
            oScript.BlankLine();
            oScript.WriteLine("endmodule");

            oScript.CloseFile();




            oScript.NewFile(sTestBenchName + ".scr");
            // Files are listed in compile order: the top component's dependencies, then TOP.v,
            // then the bench. msim.do below compiles the same list.
            List<String> lNeededFiles = oRapidHardware.Structure.TopLevelComponent.ComponentVerilog.GetDependencyList();
            foreach (String sFileName in lNeededFiles)
            {
                oScript.WriteLine(sFileName + ".v");
            }
            oScript.WriteLine("TOP.v");
            oScript.WriteLine(sTestBenchName + ".v");
            oScript.CloseFile();

            oScript.NewFile("msim.do");
            foreach (String sFileName in lNeededFiles)
            {
                oScript.WriteLine("vlog -reportprogress 300 -work work {" + sFileName + ".v}");
            }
            oScript.WriteLine("vlog -reportprogress 300 -work work {TOP.v}");
            oScript.WriteLine("vlog -reportprogress 300 -work work {" + sTestBenchName + ".v}");
            oScript.WriteLine("vsim -c " + sTestBenchName + " -novopt");
            oScript.WriteLine("view wave");
            oScript.WriteLine("add wave /" + sTestBenchName + "/top/*");
            // Runs long enough to cover the reset pulse, every scripted delay and one more clock:
            // a last written key of 20 with reset gives 20*2 + 2 + 10 = 52 units.
            double dFinishTime = ((dPriorClock * 2) + 2 + dStartingTime);
            oScript.WriteLine("run " + dFinishTime.ToString());
            oScript.CloseFile();
        }
        /// <summary>
        /// Only writes the file list for a synthesized netlist; the list names this script's own
        /// bench (TEST_BENCH.v, or TEST_BENCH_2.v for piIdx 2).
        /// </summary>
        public void WriteSynthesisVerilogTestBench(int piIdx)
        {
            String sTestBenchName = "TEST_BENCH_SYNTH";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" + piIdx.ToString();

            ScriptHelper oScript = new ScriptHelper(oRapidHardware);
            oScript.NewFile(sTestBenchName + ".scr");
            oScript.WriteLine("adk.v");
            oScript.WriteLine("TOP_SYNTH.v");
            oScript.WriteLine(sTestBenchName.Replace("_SYNTH", "") + ".v");
            oScript.CloseFile();
        }
        /// <summary>
        /// Runs the bench that WriteVerilogTestBench wrote for the same piIdx through Icarus in the
        /// output folder. An empty string means success; any other launcher output comes back
        /// prefixed with a line naming the failed bench.
        /// </summary>
        public String SimulateVerilogTestBench(int piIdx)
        {
            String sTestBenchName = "TEST_BENCH";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" +piIdx.ToString();
            String sResult = XilinxTools.LaunchIcarusSim(oRapidHardware.Settings.IcarusPath, oRapidHardware.Settings.OutputPath, sTestBenchName);
            if (sResult != "")
                sResult = "Simulation Failed for "+sTestBenchName+"\n" + sResult;
            return sResult;
        }
        /// <summary>
        /// Same as SimulateVerilogTestBench but for the TEST_BENCH_SYNTH name that
        /// WriteSynthesisVerilogTestBench uses for its file list.
        /// </summary>
        public String SimulateSynthesisVerilogTestBench(int piIdx)
        {
            String sTestBenchName = "TEST_BENCH_SYNTH";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" + piIdx.ToString();
            String sResult = XilinxTools.LaunchIcarusSim(oRapidHardware.Settings.IcarusPath, oRapidHardware.Settings.OutputPath, sTestBenchName);
            if (sResult != "")
                sResult = "Simulation Failed for " + sTestBenchName + "\n" + sResult;
            return sResult;
        }
        #endregion

        /// <summary>
        /// Runs with pauses honoured.
        /// </summary>
        public bool DoScript(bool pbResume)
        {
            return DoScript(pbResume, false);
        }
        /// <summary>
        /// Runs the commands against the in-process hardware, advancing its clock between them.
        /// Returns false when a command result contains ERROR:, and true when the script either
        /// finishes or stops at a PAUSE; Completed tells those two apart. With pbNoPause a PAUSE is
        /// logged but the run carries on.
        /// </summary>
        public bool DoScript(bool pbResume, bool pbNoPause)
        {

            double dStart = 0;
            sTranscript = "";
            // A resume is honoured only while a run is in progress. Otherwise (no earlier run,
            // after completion or after an error) it starts over, clears the state and resets the
            // hardware unless NoReset is set.
            if (!pbResume || bCompleted || (dLastClock == 0))
            {
                // Below every key, so the commands at clock zero (a source set there is keyed
                // -0.01) run too.
                dStart = double.MinValue;
                dLastClock = 0;
                bCompleted = false;
                sTranscript = "Starting Hardware Script: " + this.sName + "\n";
                if (!bNoReset)
                {
                    oRapidHardware.SystemInterface.SystemControl.Reset();
                    sTranscript = sTranscript + "    with reset.. \n";
                }
                else
                    sTranscript = sTranscript + "    with no reset.. \n";
                    
            }
            else
            {
                // On a resume, keys at or below dLastClock + .0001 are not run again; that covers
                // the paused command, which was executed before the return.
                dStart = dLastClock+.0001;
            }

            int idt = 0;
            // Every key is visited, even those before dStart, so the clock arithmetic sees them;
            // those keys are simply not executed.
            foreach (double dkey in dicScript.Keys)
            {
                // Both times are truncated to whole clocks before subtracting, so commands that
                // AddScript bumped apart, or a key of -0.01, add no clocks. Going from 0 to key
                // 3.0 runs the hardware 3 clocks and sets dLastClock to 3.0; on a resume, keys
                // already passed give zero or negative gaps and do nothing.
                idt = (int)dkey - (int)dLastClock;
                if (idt > 0)
                {
                    oRapidHardware.SystemInterface.SystemControl.Go(idt);
                    dLastClock = dkey;
                }
                if (dkey > dStart)
                {
                    HWScriptCommand oComm = dicScript[dkey];
                    String sResult = oComm.DoCommand();
                    if (sResult.Length > 0)
                    {
                        // The transcript is labelled with the command's ClockTime, not its sorted
                        // key.
                        sTranscript = sTranscript + oComm.ClockTime + " : " + sResult + "\n";
                        // An ERROR: result stops the run and clears dLastClock, so the next call
                        // starts over even if it asks to resume.
                        if (sResult.Contains("ERROR:"))
                        {
                            dLastClock = 0;
                            return false;
                        }
                        // Records the pause point so that a resume continues after this command.
                        if (sResult == "PAUSE")
                        {
                            dLastClock = dkey;
                            if (!pbNoPause)
                                return true;
                        }
                    }
                }
            }
            sTranscript = sTranscript + "Completed Script: " + this.sName + "\n";
            bCompleted = true;
            return true;
        }

        #region Write MTA Script
        /// <summary>
        /// Writes two files for an analog simulation: mta[_n].do, which plots the clock, reset,
        /// source and view bits and runs the vector table, and mta_rom[_n].tv, the table itself. It
        /// skips the same designs as WriteVerilogTestBench. The table is built clock by clock from
        /// hasValues, which holds the current bit string of each signal.
        /// </summary>
        public void WriteMachTA(int piIdx)
        {

            ScriptHelper oScript = new ScriptHelper(oRapidHardware);
            int iSourceCount = oRapidHardware.SystemInterface.SignalSources.Count - 1;
            int iViewCount = oRapidHardware.SystemInterface.SignalViews.Count - 1;

            if ((iSourceCount + iViewCount) <= 0)
                return;
            if (oRapidHardware.Settings.UseFIFO || (oRapidHardware.Settings.UseSDRAM) || (oRapidHardware.Settings.UseTestBus))
                return; // can't simulate so don't bother

            String sTestBenchName = "mta";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" + piIdx.ToString();

            oScript.NewFile(sTestBenchName + ".do");
            /////////////////////////////////////////////////////
            //  Signal defs
            /////////////////////////////////////////////////////

            String s;
            int ii;

            oScript.WriteLine("plot V(CLK_I)");
            if (oRapidHardware.Settings.UseReset)
            {
                oScript.WriteLine("plot V(RESET_I)");
            }
            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSignalSource.IsIOTest)
                {
                    if (oSignalSource.Width > 1)
                    {
                        // Buses are plotted one bit per line, most significant bit first, which
                        // matches the bit order of the INPUTS and OUTPUTS lists.
                        for (ii = oSignalSource.Width - 1; ii >= 0; ii--)
                            oScript.WriteLine("plot V(" + oSignalSource.NameHDL + "[" + ii.ToString() + "])");
                    }
                    else
                        oScript.WriteLine("plot V(" + oSignalSource.NameHDL + ")");
                }
            }
            foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oSignalView.IsIOTest)
                {
                    if (oSignalView.Width > 1)
                    {
                        for (ii = oSignalView.Width - 1; ii >= 0; ii--)
                            oScript.WriteLine("plot V(" + oSignalView.NameHDL + "[" + ii.ToString() + "])");
                    }
                    else
                        oScript.WriteLine("plot V(" + oSignalView.NameHDL + ")");
                }
            }

            sTestBenchName = "mta_rom";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" + piIdx.ToString();
            // The .do file runs mta_rom[_n].tv, so sTestBenchName now holds the table name, which
            // also names the file created next.
            oScript.WriteLine("run -tvend -dc " + sTestBenchName + ".tv");
            oScript.CloseFile();



            // Current value string for each signal, one character per bit. Sources start at their
            // current value, views at all X (don't care) and RESET_I at 1. Dictionary.Add throws
            // if two signals share an HDL name.
            Dictionary<String, String> hasValues = new Dictionary<string, string>();

            /////////
            // create ascii file

            oScript.NewFile(sTestBenchName + ".tv");
            oScript.WriteLine("CODEFILE");
            oScript.WriteLine("UNITS ns");
            oScript.WriteLine("RISE_TIME .5");
            oScript.WriteLine("FALL_TIME .5");

            // Input column order is CLK_I, RESET_I, then source bits MSB first. WriteMTALine
            // concatenates values in this same order, so the two must stay in step.
            s = "CLK_I";
            if (oRapidHardware.Settings.UseReset)
            {
                s = s + ",RESET_I";
                hasValues.Add("RESET_I", "1");
            }
            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSignalSource.IsIOTest)
                {
                    hasValues.Add(oSignalSource.NameHDL, oSignalSource.ValueAsString);
                    if (oSignalSource.Width == 1)
                    {
                        s = s + "," + oSignalSource.NameHDL;
                    }
                    else
                    {
                        for (ii = oSignalSource.Width - 1; ii >= 0; ii--)
                            s = s + "," + oSignalSource.NameHDL + "[" + ii.ToString() + "]";
                    }
                }
            }
            oScript.WriteLine("INPUTS " + s + ";");


            s = "";

            foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oSignalView.IsIOTest)
                {
                    hasValues.Add(oSignalView.NameHDL, new string('X', oSignalView.Width));
                    if (oSignalView.Width == 1)
                    {
                        s = s + "," + oSignalView.NameHDL;
                    }
                    else
                    {
                        for (ii = oSignalView.Width - 1; ii >= 0; ii--)
                            s = s + "," + oSignalView.NameHDL + "[" + ii.ToString() + "]";
                    }
                }
            }
            if (s.Length > 0)
            {
                // Each output entry was prefixed with a comma, and Substring drops the first one.
                // With no views the OUTPUTS line is left out.
                oScript.WriteLine("OUTPUTS " + s.Substring(1, s.Length - 1) + ";");
            }
            oScript.WriteLine("CODING(ROM)");

            int iTimePrior = 0;
            int iTimeLast = 0;
            int iRomOffset = 0;
            String sLastInputs = "";

            /////////////////////////////////////////
            // reset cycles
            if (oRapidHardware.Settings.UseReset)
            {
                hasValues["RESET_I"] = "1";
                // Reset rows keep RESET_I high for clocks 0 to 3 and low for clock 4. The script's
                // clocks are then shifted by five rows to follow them.
                sLastInputs = WriteMTALine(0, 4, oRapidHardware.Settings.ClockPeriodNs / 2, hasValues, oScript, sLastInputs);
                hasValues["RESET_I"] = "0";
                sLastInputs = WriteMTALine(4, 5, oRapidHardware.Settings.ClockPeriodNs / 2, hasValues, oScript, sLastInputs);
                iRomOffset = 5;
            }

            foreach (KeyValuePair<double, HWScriptCommand> kvp in dicScript)
            {

                double dSchedule = kvp.Key;
                HWScriptCommand oScriptCommand = kvp.Value;
                // This local sName is the command's signal name and hides the script's sName field
                // inside the loop. Commands with no signal give an empty string and only move
                // iTimeLast.
                String sName = oScriptCommand.SignalNameHDL();
                String sValue = oScriptCommand.SignalValue();
                // Convert.ToInt32 rounds to the nearest clock, so -0.01 and 5.0000001 become 0 and
                // 5.
                int iClock = Convert.ToInt32(dSchedule);
                if (sName != "")
                {
                    // Before a value changes, the rows from the previous change up to the clock
                    // before this one are written with the old values; the new value then applies
                    // from row iClock on. With changes at 0 and 3 and no reset, the first writes
                    // nothing and the second writes rows 0 to 2.
                    if (iClock > iTimePrior)
                    {
                        sLastInputs = WriteMTALine(iTimePrior + iRomOffset, iClock + iRomOffset, oRapidHardware.Settings.ClockPeriodNs / 2, hasValues, oScript, sLastInputs);
                        iTimePrior = iClock;
                    }
                    hasValues[sName] = sValue;
                }

                iTimeLast = iClock;
            }
            // Writes the remaining rows up to and including the last command's clock, so a check
            // set at that clock is still emitted; the returned inputs are not needed.
            WriteMTALine(iTimePrior + iRomOffset, iTimeLast + 1 + iRomOffset, oRapidHardware.Settings.ClockPeriodNs / 2, hasValues, oScript, sLastInputs);
            oScript.WriteLine("END");
            oScript.CloseFile();
            // Both files are converted to Unix line endings after they are closed.
            TextFile.ConvertToUnix(oRapidHardware.Settings.OutputPath + sTestBenchName + ".tv");

            sTestBenchName = "mta";
            if (piIdx > 0)
                sTestBenchName = sTestBenchName + "_" + piIdx.ToString();

            TextFile.ConvertToUnix(oRapidHardware.Settings.OutputPath + sTestBenchName + ".do");
        }
        /// <summary>
        /// Writes three timed rows for each clock t from piClockNow up to, but not including,
        /// piClockStop. Each row is &lt;clock bit, inputs&gt; followed by output values. Returns
        /// the inputs of the last clock written, which the caller passes back in so that the next
        /// call's first check row can repeat them.
        /// </summary>
        private String WriteMTALine(int piClockNow, int piClockStop, int piClockHalfPeriod, Dictionary<String, String> pdssValues, ScriptHelper poScript, String psLastInput)
        {
            String sLastResult = psLastInput;

            for (int t = piClockNow; t < piClockStop; t++)
            {
                String sResult = "";


                String sInputs = "";
                if (pdssValues.ContainsKey("RESET_I"))
                {
                    sInputs = sInputs + pdssValues["RESET_I"];
                }
                foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
                {
                    if (!oSignalSource.IsIOTest)
                    {
                        String sV = pdssValues[oSignalSource.NameHDL];
                        sInputs = sInputs + sV;
                    }
                }
                String sOutDef = "";
                foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
                {
                    if (!oSignalView.IsIOTest)
                    {
                        String sV = pdssValues[oSignalView.NameHDL];
                        sOutDef = sOutDef + sV;
                    }
                }

                // The check row comes 2 ns before clock t begins: the clock is high, the previous
                // clock's inputs are still applied, and the expected outputs are those set since
                // then. It is skipped when its time is not positive, as at t = 0.
                sResult = "<1" + sLastResult + ">" + sOutDef + ";";
                // With a 20 ns period (half 10), clock 3 gives rows at 58, 60 and 70 ns. A
                // ClockPeriodNs of 25 is halved by integer division to 12, which gives a 24 ns row
                // period.
                int itestTime = t * 2 * piClockHalfPeriod - 2;
                if (itestTime > 0)
                    poScript.WriteLine("@" + itestTime.ToString() + " " + sResult);

                sLastResult = sInputs;



                itestTime = t * 2 * piClockHalfPeriod;
                // At the start of clock t the clock falls and this clock's inputs are applied;
                // outputs are don't care.
                sResult = "<0" + sInputs + ">";
                sResult = sResult+new string('X', sOutDef.Length);
                sResult = sResult + ";";
                poScript.WriteLine("@" + itestTime.ToString() + " " + sResult);




                // Mid-clock row, with the clock high and the same inputs.
                sResult = "<1" + sInputs + ">";
                itestTime = t * 2 * piClockHalfPeriod + piClockHalfPeriod;
                foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
                {
                    if (!oSignalView.IsIOTest)
                    {
                        String sV = pdssValues[oSignalView.NameHDL];
                        sV = new string('X', sV.Length);
                        sResult = sResult + sV;
                        // Views go back to X once written, so each expected value appears in only
                        // one check row: the one that opens the clock it was set for.
                        pdssValues[oSignalView.NameHDL] = sV;
                    }
                }
                sResult = sResult + ";";
                poScript.WriteLine("@" + itestTime.ToString() + " " + sResult);
            }

            return sLastResult;
        }
        #endregion

        /// <summary>
        /// Log of the latest DoScript call: the start line, each non-empty command result prefixed
        /// by its clock time, and the completion line.
        /// </summary>
        public string Transcript
        {
            get
            {
                return sTranscript;
            }
        }
        public bool Completed
        {
            get
            {
                return bCompleted;
            }
        }
        public String Name
        {
            get
            {
                return sName;
            }
        }
    }
}
