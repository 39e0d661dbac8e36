/*
 * Configures a test design around a microcode-driven core. GenerateStructure defines four ops in a
 * MicroCoreTable, compiles it and builds the core. ConfigureSignalViews and
 * GenerateHardwareScripts then reach the core through the oMicroCore field, so both must run after
 * GenerateStructure. The script shows the core's signals for 40 clocks and feeds it op addresses
 * and one status bit at chosen clocks.
 */
using RapidHDL;

namespace RapidHDL
{
    public class TestMicroCore: RapidHardware
{
        MicroCoreComponent oMicroCore;
        MicroCoreTable oTable;

        public override bool ConfigureSettings()
        {

            Settings.UseStart = false;
            Settings.BuildHardware = true;
            Settings.ForceBuildHardware = false;
            Settings.RunFromXilinx = true;
            Settings.ClockFrequency = 1;
            Settings.UseSDRAM = true;
            Settings.BuildRemote = false;
            return true;
        }


        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
 
            // setup output signal 
            TopLevelComponent.TestBusWrite.Join(0);


            // define microcode
            oTable = new MicroCoreTable();

            MicroCoreOp oOp;
            oOp = oTable.AddOp("A");
            oOp.AddStateInstruction("S1");
            oOp.AddStateInstruction("S2");
            oOp.AddStateInstruction("S3");

            oOp = oTable.AddOp("B");
            oOp.AddStateInstruction("S3");
            oOp.AddStateInstruction("S2");
            oOp.AddStateInstruction("S1");

            oOp = oTable.AddOp("C");
            oOp.AddStateInstruction("S4");
            oOp.AddStateInstruction("S5");
            oOp.AddStateInstruction("S6");
            // The names used by the jump and branch instructions in ops C and D ('skip', 'lbl1',
            // 'lbl2') are the same strings given as the second argument to AddStateInstruction.
            oOp.AddJumpInstruction("skip");
            oOp.AddStateInstruction("S7");
            oOp.AddStateInstruction("S8", "skip");

            oOp = oTable.AddOp("D");
            oOp.AddStateInstruction("S1");
            oOp.AddStateInstruction("S2", "lbl1");
            oOp.AddBranchInstruction("I1", "lbl2");
            oOp.AddStateInstruction("S3");
            oOp.AddJumpInstruction("lbl1");
            oOp.AddStateInstruction("S4", "lbl2");
            oOp.AddStateInstruction("S5");
            oOp.AddStateInstruction("S6");
            oOp.AddBranchInstruction("I2", "lbl1");
            oOp.AddStateInstruction("S7");
            oOp.AddStateInstruction("S8");


            // The table is compiled after every op is added and before the core is built from it.
            // The op Address values read in GenerateHardwareScripts come from this table.
            oTable.CompileROM();

            oMicroCore = new MicroCoreComponent(
                TopLevelComponent,
                "core",
                oTable,
                TopLevelComponent.MainClock,
                TopLevelComponent.MainReset);

            oMicroCore.AddSignalSources();


            return true;
        }
        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            oMicroCore.AddSignalViews();
            return true;
        }

        void Display(HardwareScript poScript, int piClockTime)
        {
            oMicroCore.SignalDisplay(poScript, piClockTime);

        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript;

            oScript = HardwareScripts.NewScript("test");
            oScript.NoReset = false;


            // Display commands cover every clock from 0 to 39. Because they are added first,
            // wherever keys coincide AddScript places the address and status commands at clocks 1,
            // 2, 7, 16 and 24 after the displays at those clocks.
            for (int t = 0; t < 40; t++)
            {
                oMicroCore.SignalDisplay(oScript, t);
            }

            oMicroCore.SignalAddress(oScript, 1, oTable.Ops["A"].Address);
            oMicroCore.SignalAddress(oScript, 2, oTable.Ops["B"].Address);
            oMicroCore.SignalAddress(oScript, 7, oTable.Ops["C"].Address);
            oMicroCore.SignalAddress(oScript, 16, oTable.Ops["D"].Address);

            oMicroCore.SignalStatusBit(oScript, 24, "I1", 1);


            return true;
        }

    }
}
