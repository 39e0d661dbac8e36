/*
 * Root of the component hierarchy. It always owns an 8-bit io_test vector, and the Add methods can
 * give it a main clock, reset, start, FIFO and SDRAM interfaces and a test bus. GenerateStructure
 * registers a hidden io_test source and view, plus an optional hex test-bus view.
 * InitializeSimulation starts a self-rescheduling clock toggle. WriteTopVerilog writes a TOP.v
 * wrapper around the generated top-level module, and WriteLeonardoScript writes a synthesis script
 * that reads it with the Verilog dependency list.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class TopLevelComponent : Component
    {
        public MainClock MainClock;
        public NodeVector MainReset;
        public NodeVector MainStart;
        public NodeVector TestBusRead = null;
        public NodeVector TestBusWrite = null;
        public ExternalFIFOInterface FIFOInterface = null;
        public ExternalFIFOInterface SDRAMInterface = null;
        public NodeVector IOTest;

        public TopLevelComponent(RapidHardware poRapidHardware)
            : base(poRapidHardware, "TopLevel")
        {
            IOTest = this.CreateNodeVector("io_test", 8);
        }

        public void AddMainClock(int piFrequency)
        {
            MainClock = new MainClock(RapidHardware);
            MainClock.Frequency = piFrequency;
        }

        public void AddMainReset()
        {
            MainReset = this.CreateNodeVector("main_reset", 1);
        }

        public void AddMainStart()
        {
            MainStart = this.CreateNodeVector("main_start", 1);
        }

        /// <summary>
        /// MainClock and MainReset are passed as they stand, so AddMainClock and AddMainReset must
        /// run first for the interface to receive them.
        /// </summary>
        public void AddFIFOInterface()
        {
            this.FIFOInterface = new ExternalFIFOInterface(this, "fifo_ifc", MainClock, MainReset, 18, 16);
        }

        /// <summary>
        /// Same ordering requirement as AddFIFOInterface.
        /// </summary>
        public void AddSDRAMInterface()
        {
            this.SDRAMInterface = new ExternalFIFOInterface(this, "sdram_ifc", MainClock, MainReset, 48, 64);
        }

        public void AddTestBus()
        {
            TestBusRead = this.CreateNodeVector("TEST_BUS_READ_I", 13);
            TestBusWrite = this.CreateNodeVector("TEST_BUS_WRITE_O", 13);
        }

        public void AttachExternalInteface(ExternalInterfaceComponent oExternalInterfaceComponent)
        {
            // Sets the inherited parent field so the external interface component becomes this
            // component's parent.
            this.oParentComponent = oExternalInterfaceComponent;
        }

        public override void GenerateStructure()
        {

            // The io_test source and view are registered and then hidden, which keeps them out of
            // the tree view; WriteTopVerilog also skips them by name.
            this.RapidHardware.SystemInterface.AddSignalSource("io_test_source", IOTest, 0);
            this.RapidHardware.SystemInterface.AddSignalView(".io_test");
            this.RapidHardware.SystemInterface.HideSignalSource("io_test_source", true);
            this.RapidHardware.SystemInterface.HideSignalView(".io_test", true);

            if (RapidHardware.Settings.UseTestBus)
            {
                this.RapidHardware.SystemInterface.AddSignalView(".TEST_BUS_READ_I");
                this.RapidHardware.SystemInterface.FormatSignalView(".TEST_BUS_READ_I", SignalFormat.Hex);
            }
        }

        public override bool InitializeSimulation()
        {
            // Without a main clock, no clock events are scheduled.
            if (MainClock != null)
                ToggleMainClockEvent(0.0);
            return true;
        }

        public void ToggleMainClockEvent(double timeNow)
        {
            // Each call schedules itself again with half the simulation clock's period, e.g. 0.005
            // at frequency 100. The first call, at 0.0, only schedules, so no toggle happens at
            // time zero.
            RapidHardware.Simulation.Clock.ScheduleClockEvent(1.0 / (this.RapidHardware.Simulation.Clock.Frequency) * 0.5, new Clock.ClockEvent(this.ToggleMainClockEvent));
            if (timeNow > 0.0)
            {
                MainClock.ToggleClock();
            }
        }

        public void WriteTopVerilog()
        {
            // Each count leaves out the one io_test entry GenerateStructure registers. Two sources
            // and one view give 1 + 0, so the file is written; with no other signals it is not.
            int iISources = RapidHardware.SystemInterface.SignalSources.Count - 1;
            int iIViews = RapidHardware.SystemInterface.SignalViews.Count - 1;
            if ((iISources + iIViews) <= 0)
                return;
            // No TOP.v is written when the FIFO, SDRAM or test-bus setting is on.
            if (RapidHardware.Settings.UseFIFO || RapidHardware.Settings.UseSDRAM || RapidHardware.Settings.UseTestBus)
                return;

            ScriptHelper oScript = new ScriptHelper(RapidHardware);
            oScript.NewFile("TOP.v");
            String sLine = "module TOP(";
            // The port list holds the clock, an optional reset, then one port per non-io_test
            // source and view, named by NameHDL.
            sLine = oScript.BuildString(sLine, "CLK_I,", 1);

            if (RapidHardware.Settings.UseReset)
            {
                sLine = oScript.BuildString(sLine, "RESET_I,", 1);
            }

            foreach (SignalSource oSource in RapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSource.IsIOTest)
                    sLine = oScript.BuildString(sLine, oSource.NameHDL + ",", 1);
            }

            foreach (SignalView oView in RapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oView.IsIOTest)
                    sLine = oScript.BuildString(sLine, oView.NameHDL + ",", 1);
            }

            sLine = oScript.RemoveStringEnding(sLine, 1);

            oScript.WriteLine(sLine);
            oScript.WriteLine(");");

            sLine = "";
            sLine = oScript.BuildString(sLine, "input CLK_I;", 1);
            if (RapidHardware.Settings.UseReset)
            {
                sLine = oScript.BuildString(sLine, "input RESET_I;", 1);
            }

            // Sources become inputs and views become outputs, each declared at its Width; for a
            // view that is the full width of its vector.
            foreach (SignalSource oSource in RapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSource.IsIOTest)
                    sLine = oScript.BuildString(sLine, "input " + oScript.VerilogVector(oSource.NameHDL, oSource.Width) + ";", 1);
            }

            foreach (SignalView oView in RapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oView.IsIOTest)
                    sLine = oScript.BuildString(sLine, "output " + oScript.VerilogVector(oView.NameHDL, oView.Width) + ";", 1);
            }

            oScript.WriteLine(sLine);
            oScript.BlankLine();

            oScript.WriteLine("rhdl_TopLevelComponent rhdl ");
            sLine = "(";
            // The clock port connects to whichever top-level vector the clock input's net selects
            // for this component, so MainClock must exist here.
            Node oNode = MainClock.ClockIn[0];
            NodeVector oNodeVector = oNode.Net.SelectCriticalNode(this).ParentNodeVector;
            sLine = oScript.BuildString(sLine, "." + oNodeVector.Name + "(CLK_I),", 1);

            if (RapidHardware.Settings.UseReset)
            {
                Node oResetNode = MainReset[0];
                NodeVector oResetNodeVector = oResetNode.Net.SelectCriticalNode(this).ParentNodeVector;
                sLine = oScript.BuildString(sLine, "." + oResetNodeVector.Name + "(RESET_I),", 1);
            }

            foreach (SignalSource oSource in RapidHardware.SystemInterface.SignalSources.Values)
            {
                if (!oSource.IsIOTest)
                {
                    NodeVector oInNodeVector = oSource.GetTopLevelComponentInput();
                    sLine = oScript.BuildString(sLine, "." + oInNodeVector.Name + "(" + oSource.NameHDL + "),", 1);
                }
            }

            foreach (SignalView oView in RapidHardware.SystemInterface.SignalViews.Values)
            {
                if (!oView.IsIOTest)
                {
                    NodeVector oOutNodeVector = oView.GetTopLevelComponentOutput();
                    sLine = oScript.BuildString(sLine, "." + oOutNodeVector.Name + "(" + oView.NameHDL + "),", 1);
                }
            }

            // io_test is tied to a constant zero of its eight bits; it is added last and, unlike
            // the entries before it, carries no trailing comma.
            sLine = oScript.BuildString(sLine, ".io_test(8'b00000000)", 1);
            oScript.WriteLine(sLine);
            oScript.WriteLine(" );");

            oScript.BlankLine();

            oScript.WriteLine("endmodule");
            oScript.CloseFile();
        }

        public void WriteLeonardoScript()
        {
            String sSynthLibrary = RapidHardware.Settings.SynthLibaray;

            ScriptHelper oScript = new ScriptHelper(RapidHardware);
            oScript.NewFile("leo.txt");
            List<string> oLibarayFiles = RapidHardware.Structure.TopLevelComponent.ComponentVerilog.GetDependencyList();

            oScript.WriteLine("load_lib /leonardo/" + sSynthLibrary + ".syn");
            // Backslashes become forward slashes, and each file name is appended directly to the
            // output path, so that path must end with a separator.
            string sOutputPath = RapidHardware.Settings.OutputPath.Replace('\\', '/');
            foreach (string oFile in oLibarayFiles)
            {
                oScript.WriteLine("read {" + sOutputPath + oFile + ".v}");
            }
            // TOP.v is the wrapper file name that WriteTopVerilog writes.
            oScript.WriteLine("read {" + sOutputPath + "TOP.v}");
            oScript.WriteLine("set_attribute -net CLK_I -name clock_cycle -value 10000");
            oScript.WriteLine("optimize -ta " + sSynthLibrary + " -effort standard -macro -area -hierarchy flatten -pass 4");
            oScript.WriteLine("report_area -cell");
            oScript.WriteLine("apply_rename_rules -ruleset VERILOG");
            oScript.WriteLine("auto_write TOP_SYNTH.v");
            oScript.CloseFile();
        }

    }
}
