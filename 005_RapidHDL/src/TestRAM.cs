/*
 * Tests a RAM on the main clock. Host-driven vectors feed it: 4-bit data, 1-bit write and 3-bit
 * address. Its output goes to DATA_O, which is viewed by name, and the generated script is left
 * empty.
 */
namespace RapidHDL
{
    using RapidHDL.PipeLine;

    public class TestRAM : RapidHardware
    {
        // note that the structure CANNOT be the constructor because it is run in parallel
        // to the GUI and if the GUI gets a Stop signal, the structure will exit and leave
        // dangling components on the GUI

        public override bool ConfigureSettings()
        {
            // Same options as the serializer test, except a clock frequency of 1.
            this.Settings.UseStart = false;
            this.Settings.BuildHardware = true;
            this.Settings.ForceBuildHardware = false;
            this.Settings.RunFromXilinx = true;
            this.Settings.ClockFrequency = 1;
            this.Settings.UseSDRAM = true;
            this.Settings.BuildRemote = false;

            return true;
        }

        public override bool GenerateStructure(TopLevelComponent TopLevelComponent)
        {
            TopLevelComponent.TestBusWrite.Join(0);

            // inputs
            NodeVector oDataIn = new NodeVector(TopLevelComponent, "DATA_I", 4);
            NodeVector oWriteIn = new NodeVector(TopLevelComponent, "WRITE_I", 1);
            NodeVector oAddressIn = new NodeVector(TopLevelComponent, "ADDRESS_I", 3);

            this.SystemInterface.AddSignalSource("DATA_IN", oDataIn, 0);
            this.SystemInterface.AddSignalSource("WRITE_IN", oWriteIn, 0);
            this.SystemInterface.AddSignalSource("ADDRESS_IN", oAddressIn, 0);

            // outputs
            NodeVector oDataOut = new NodeVector(TopLevelComponent, "DATA_O", 4);

            // instances
            RAM oRAM = new RAM(TopLevelComponent, "ram", TopLevelComponent.MainClock, 4, 8, true);

            oRAM.I_ADDRESS.Join(oAddressIn);
            oRAM.I_DATA.Join(oDataIn);
            // Enable is tied to the constant 1, so the host drives only data, write and address.
            oRAM.I_ENABLE.Join(1);
            oRAM.I_WRITE.Join(oWriteIn);

            oRAM.O_DATA.Join(oDataOut);

            return true;
        }

        public override bool ConfigureSignalViews(TopLevelComponent TopLevelComponent)
        {
            // The view names the vector as a string with a leading dot, rather than passing the
            // NodeVector object as the other tests do.
            this.SystemInterface.AddSignalView(".DATA_O");

            return true;
        }

        public override bool GenerateHardwareScripts()
        {
            HardwareScript oScript;

            // No inputs or views are scheduled on this script.
            oScript = this.HardwareScripts.NewScript("test");

            return true;
        }

    }
}
