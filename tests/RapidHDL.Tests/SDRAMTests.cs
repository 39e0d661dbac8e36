/*
 * Simulates the mobile SDRAM controller in a minimal design and checks the states it steps through
 * and the lines it drives to the RAM. SDRAMDesign puts the controller's system-side inputs on
 * signal sources and its RAM outputs on views. Command sets a command code, clocks once and finds
 * the current state by testing each named state in turn. Each test starts from IDLE and pairs the
 * states with view readings, which lag one clock behind.
 */
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// A design holding the mobile SDRAM controller, 8 RAM address bits (a 12-bit system address:
    /// row in bits 0-7, column in 8-11, bank in 10-11) and 4 data bits; the system side comes
    /// from sources, the RAM lines are viewed.
    /// </summary>
    class SDRAMDesign : RapidHardware
    {
        /// <summary>
        /// Set in GenerateStructure and read by Command to reach the command map and the state
        /// machine.
        /// </summary>
        public MobileSDRAM Ram;

        public override bool ConfigureSettings()
        {
            // With RunFromXilinx off, the design is simulated rather than run on the card.
            Settings.RunFromXilinx = false;
            return true;
        }

        public override bool GenerateStructure(TopLevelComponent top)
        {
            // 8 and 4 are the RAM address and data widths.
            Ram = new MobileSDRAM(top, "sdram", 8, 4, 2, 2, top.MainClock);
            // Joining the system reset to the main reset lets SystemControl.Reset reset the
            // controller.
            Ram.SysReset.Join(top.MainReset);
            SystemInterface.AddSignalSource("cmd", Ram.SysCmd, 0);
            SystemInterface.AddSignalSource("addr", Ram.SysAddr, 0);
            SystemInterface.AddSignalSource("din", Ram.SysDataIn, 0);
            SystemInterface.AddSignalSource("ram_din", Ram.RamDIn, 0);
            SystemInterface.AddSignalView("ras", Ram.RamRAS);
            SystemInterface.AddSignalView("cas", Ram.RamCAS);
            SystemInterface.AddSignalView("we", Ram.RamWE);
            SystemInterface.AddSignalView("cke", Ram.RamClkE);
            SystemInterface.AddSignalView("ram_addr", Ram.RamAddr);
            SystemInterface.AddSignalView("ba", Ram.RamBA);
            SystemInterface.AddSignalView("dt", Ram.RamDT);
            return true;
        }

        /// <summary>
        /// Puts the command on SysCmd, clocks once and gives the state the controller is in. The RAM
        /// lines are registered on the falling edge, so they show a state one clock after it.
        /// </summary>
        public string Command(string psCommand)
        {
            // The command name is turned into the controller's own code through its CommandMap.
            SystemInterface.GetSignalSource("cmd").ValueAsInt = Ram.CommandMap.GetCode(psCommand);
            SystemInterface.SystemControl.Go(1);
            StateMachine oMachine = (StateMachine)Ram.GetComponent("state_controller");
            // The states are tested in this order, and the first whose flag reads "1" is returned;
            // "" comes back if none is set.
            foreach (string sState in new string[] { "RESET", "IDLE", "AUTO_RFS_ST", "DPD_ST", "PRECHRG_ST",
                "LOAD_MR_ST", "ACTIVE_ST", "WAIT_READ_ST", "WAIT_WRITE_ST", "READ_ST", "WRITE_ST",
                "CAS_DELAY_ST", "WRITE_DATA_ST", "READ_DATA_ST", "WAIT_TWR", "WAIT_TRP" })
                if (oMachine.StateCurrent(sState).ToString() == "1")
                    return sState;
            return "";
        }

        public string View(string psName)
        {
            return SystemInterface.GetSignalView(psName).ValueAsString;
        }
    }

    public class SDRAMTests
    {
        static SDRAMDesign Start()
        {
            SDRAMDesign hw = new SDRAMDesign();
            Assert.True(hw.StartRapidHardware(), hw.Transcript.GetTranscript());
            hw.SystemInterface.SystemControl.Reset();
            hw.SystemInterface.ApplySignalSourceDefaults();
            Assert.Equal("IDLE", hw.Command("IDLE"));
            return hw;
        }

        [Fact]
        public void ReadPutsTheRowThenTheColumnOnTheRamAndEndsInReadData()
        {
            SDRAMDesign hw = Start();
            // 0xCAB is 1100 1010 1011. Bits 0-7 give the row 10101011, bits 10-11 give bank 11,
            // and the column bits 8-11 (1100) later appear as the low four bits of ram_addr.
            hw.SystemInterface.GetSignalSource("addr").ValueAsInt = 0xCAB;
            // READ is held for two clocks: the first moves to ACTIVE_ST and the second to
            // WAIT_READ_ST.
            Assert.Equal("ACTIVE_ST", hw.Command("READ"));
            Assert.Equal("WAIT_READ_ST", hw.Command("READ"));
            // Because of the one-clock lag, the row and bank shown here were driven during
            // ACTIVE_ST.
            Assert.Equal("10101011", hw.View("ram_addr"));
            Assert.Equal("11", hw.View("ba"));
            Assert.Equal("READ_ST", hw.Command("IDLE"));
            Assert.Equal("CAS_DELAY_ST", hw.Command("IDLE"));
            // CAS reads low one clock after READ_ST, along with the column address.
            Assert.Equal("0", hw.View("cas"));
            Assert.Equal("00101100", hw.View("ram_addr"));
            Assert.Equal("READ_DATA_ST", hw.Command("IDLE"));
            Assert.Equal("IDLE", hw.Command("IDLE"));
        }

        [Fact]
        public void WriteDrivesTheDataLinesOutInTheWriteState()
        {
            SDRAMDesign hw = Start();
            Assert.Equal("ACTIVE_ST", hw.Command("WRITE"));
            Assert.Equal("WAIT_WRITE_ST", hw.Command("WRITE"));
            Assert.Equal("WRITE_ST", hw.Command("IDLE"));
            // In WRITE_ST the lines still show the state before it. The data lines read 1111 only
            // a clock later, once WRITE_ST's outputs are registered.
            Assert.Equal("0000", hw.View("dt"));
            Assert.Equal("WRITE_DATA_ST", hw.Command("IDLE"));
            Assert.Equal("1111", hw.View("dt"));
        }

        [Fact]
        public void RefreshRequestDrivesRasAndCasLow()
        {
            SDRAMDesign hw = Start();
            Assert.Equal("AUTO_RFS_ST", hw.Command("AUTO_RFS"));
            Assert.Equal("IDLE", hw.Command("IDLE"));
            // Read after the return to IDLE, these are the refresh state's lines: RAS low, CAS
            // low, WE high.
            Assert.Equal("001", hw.View("ras") + hw.View("cas") + hw.View("we"));
        }

        [Fact]
        public void DeepPowerDownHoldsUntilWakeUp()
        {
            SDRAMDesign hw = Start();
            Assert.Equal("DPD_ST", hw.Command("DEEP_PD"));
            Assert.Equal("DPD_ST", hw.Command("IDLE"));
            // Clock enable is low while in deep power-down.
            Assert.Equal("0", hw.View("cke"));
            Assert.Equal("IDLE", hw.Command("WAKE_UP"));
            // One more clock is needed before cke shows the state entered on WAKE_UP.
            hw.Command("IDLE");
            Assert.Equal("1", hw.View("cke"));
        }
    }
}
