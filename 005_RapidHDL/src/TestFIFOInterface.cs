/*
 * Configures a test design that routes data arriving on the FIFO interface's external bus through
 * a 16-bit pipeline stage onto its internal bus, and adds signal views on both buses. It also
 * provides static routines that exercise the link from the PC side by writing and reading word
 * arrays through PicoIO. Because UseSDRAM is set, WriteVerilogTestBench and WriteMachTA return
 * without writing files for this design.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using RapidHDL;

namespace RapidHDL
{
    public class TestFIFOInterface : RapidHardware
    {
        /// <summary>
        /// Unused; the PC tests use literal sizes.
        /// </summary>
        const int len = 4;
        public override bool ConfigureSettings()
        {

            Settings.UseStart = false;
            Settings.BuildHardware = true;
            Settings.ForceBuildHardware = false;
            Settings.RunFromXilinx = true;
            Settings.ClockFrequency = 10;
            Settings.UseSDRAM = true;
            Settings.BuildRemote = false;
            return true;
        }
        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {

            Utility.SourceExtraBits(TopLevelComponent, TopLevelComponent.TestBusWrite, NodeState.Low);

            PipelineStage stage;

            // The stage runs on the main clock and reset. Its output feeds the FIFO interface's
            // internal-side bus, and the remap below fills its input from the external-side bus.
            stage = new PipelineStage(TopLevelComponent, "pipe_sync", TopLevelComponent.MainClock, TopLevelComponent.MainReset, 16);
            stage.OutputBus.Join(TopLevelComponent.FIFOInterface.BusFromInternal);

            PipelineReMap remap_sync;
            remap_sync = new PipelineReMap(TopLevelComponent.FIFOInterface.BusFromExternal, stage.InputBus);
            remap_sync.DefineMap(0, 16, 0, true);
            remap_sync.CompleteMap();


            Utility.SinkExtraBits(TopLevelComponent, TopLevelComponent.FIFOInterface.BusFromInternal.Data);

            return true;
        }
        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {

            // The first two views name signals inside the FIFO interface instance by path string;
            // the rest are given as node vectors.
            SystemInterface.AddSignalView("fifo_status", "fifo_ifc.i_status_reg");
            SystemInterface.AddSignalView("fifo_in", "fifo_ifc.i_fifo_data");


            SystemInterface.AddSignalView("pipe_data_in" , TopLevelComponent.FIFOInterface.BusFromExternal.Data);
            SystemInterface.AddSignalView("pipe_data_in_ready" , TopLevelComponent.FIFOInterface.BusFromExternal.DataReady);
            SystemInterface.AddSignalView("pipe_data_out_stall" , TopLevelComponent.FIFOInterface.BusFromInternal.Stall);
            SystemInterface.AddSignalView("pipe_data_out" , TopLevelComponent.FIFOInterface.BusFromInternal.Data);
            SystemInterface.AddSignalView("pipe_data_out_ready" , TopLevelComponent.FIFOInterface.BusFromInternal.DataReady);
            SystemInterface.AddSignalView("pipe_data_in_stall", TopLevelComponent.FIFOInterface.BusFromExternal.Stall);

            return true;
        }



 
        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript;

            // Creates a script named test with no commands.
            oScript = HardwareScripts.NewScript("test");

            return true;
        }

        /// <summary>
        /// Reads 8 words through PicoIO into a buffer and shows them in a message box, one decimal
        /// value per line.
        /// </summary>
        public static void PCTestRead()
        {
            ushort[] aData = new ushort[8];
            global::PicoInterface.PicoIO.ReadArray(aData, 8);
            String sText = "";
            for (int i = 0; i < 8; i++)
            {
                sText = sText + aData[i].ToString() + "\n";
            }
            MessageBox.Show(sText);
        }

        /// <summary>
        /// Sends 4 words holding 1, 3, 5 and 7, from i*2+1.
        /// </summary>
        public static void PCTestPost()
        {
            ushort[] aData = new ushort[4];
            for (int i = 0; i < 4; i++)
            {
                aData[i] = (ushort)(i * 2 + 1);
            }
            global::PicoInterface.PicoIO.WriteArray(aData, 4);
        }

        /// <summary>
        /// Order is write, a 100 ms wait, read, then a second write.
        /// </summary>
        public static void PCTest()
        {
            PCTestPost();
            Thread.Sleep(100);
            PCTestRead();
            PCTestPost();
        }

    }
}
