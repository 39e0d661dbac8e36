/*
 * Builds a controller that turns three-bit commands on SysCmd into the clock-enable, RAS, CAS, WE,
 * address, bank and data signals of a mobile SDRAM. The constructor creates the ports and fills
 * CommandMap, so callers can encode commands before any hardware is generated. GenerateStructure
 * decodes SysCmd into one line per command and runs a sixteen-state machine from those lines. It
 * then drives each RAM control line from an AssignmentMux whose selects are the current states.
 * Address and bank values are taken from SysAddr, data passes through enabled registers, and
 * SysBusy is high whenever the machine is not in IDLE, the only state that accepts a new request.
 */
using System;
using System.Text;

namespace RapidHDL
{
    public class MobileSDRAM : Component
    {
        // Note: the controller will ignore any requests while it is busy.

        public NodeVector RamAddr;
        public NodeVector RamDM; // installed to match real schematic, but not actually used

        public NodeVector RamWE;
        public NodeVector RamClkE;
        public NodeVector RamCS;
        public NodeVector RamCAS;
        public NodeVector RamRAS;
        public NodeVector RamClk;

        public NodeVector RamBA;
        public NodeVector RamDOut;
        public NodeVector RamDIn;
        public NodeVector RamDT;

        /// <summary>
        /// Connected in the constructor to the supplied clock's output; nothing outside this class
        /// sets it.
        /// </summary>
        private NodeVector SysClock;
        public NodeVector SysReset;
        public NodeVector SysDataIn;
        public NodeVector SysDataOut;
        public NodeVector SysAddr;
        /// <summary>
        /// Three bits carrying one of the eight CommandMap codes; the command decoder reads it
        /// directly, not through a register.
        /// </summary>
        public NodeVector SysCmd;
        public NodeVector SysBusy;

        private ClockComponent cClock;

        /// <summary>
        /// Public and filled in the constructor, so callers can look up command encodings before
        /// GenerateStructure runs; the decoder in GenerateStructure is given this same map.
        /// </summary>
        public EncodeMap CommandMap = new EncodeMap();

        public MobileSDRAM(Component poParentComponent, string psName, 
            int piAddressBits, int piDataBits, int piBanks, int piDataMaskBits,
            ClockComponent pcClock)
            : base(poParentComponent, psName)
        {
            RamAddr = CreateNodeVector("RamAddr", piAddressBits);
            RamDM = CreateNodeVector("RamDM", piDataMaskBits);

            RamWE = CreateNodeVector("RamWE", 1);
            RamClkE = CreateNodeVector("RamClkE", 1);
            RamCS = CreateNodeVector("RamCS", 1);
            RamCAS = CreateNodeVector("RamCAS", 1);
            RamRAS = CreateNodeVector("RamRAS", 1);
            RamClk = CreateNodeVector("RamClk", 1);

            RamBA = CreateNodeVector("RamBA", piBanks);
            RamDOut = CreateNodeVector("RamDOut", piDataBits);
            RamDIn = CreateNodeVector("RamDIn", piDataBits);
            RamDT = CreateNodeVector("RamDT", piDataBits);

            SysClock = CreateNodeVector("SysClock", 1);
            SysReset = CreateNodeVector("SysReset", 1);
            SysDataIn = CreateNodeVector("SysDataIn", piDataBits);
            SysDataOut = CreateNodeVector("SysDataOut", piDataBits);
            SysCmd = CreateNodeVector("SysCmd", 3);
            // The width is twice the RAM address width less four. With 13 address bits that is 22:
            // bits 0 to 12 carry the row or mode value, bits 20 and 21 the bank, and bits 13 to 21
            // feed the low bits of the precharge address.
            SysAddr = CreateNodeVector("SysAddr", piAddressBits*2 - 4);
            SysBusy = CreateNodeVector("SysBusy", 1);

            cClock = pcClock;
            SysClock.Connection = cClock.ClockOut;

            // Build EncodeMap for mapping system commands to easier to
            // use names, to be compatible with the decoder. The map is built in
            // the constructor, so it can be used to communicate with
            // this controller.
            CommandMap.AddCode("IDLE");
            // Together with IDLE these make eight names, one for each output of the 3-to-8 decoder
            // built in GenerateStructure.
            CommandMap.AddCode("DEEP_PD");
            CommandMap.AddCode("AUTO_RFS");
            CommandMap.AddCode("PRECHARGE");
            CommandMap.AddCode("LOAD_MR");
            CommandMap.AddCode("READ");
            CommandMap.AddCode("WRITE");
            CommandMap.AddCode("WAKE_UP");
        }


        /// <summary>
        /// Wiring order: decode the command, define the states and transitions, hang each RAM
        /// control line on a mux selected by the current state, then build the address, bank and
        /// data paths.
        /// </summary>
        public override void GenerateStructure()
        {
            // decode the system command into one line per command
            Decoder cRequestCode = new Decoder(this, "decode_sys_cmd", 3, 8);
            // Handing the decoder CommandMap is what lets the BitByName calls below find command
            // lines by the names added in the constructor.
            cRequestCode.EncodeMap = CommandMap;
            cRequestCode.InputNodes.Connection = SysCmd;

            // the RAM clock is the inverted system clock
            ClockComponent cSRAMClock = new ClockSink(this, "sram_clk");
            cSRAMClock.ClockIn.Connection = Operators.NOT(this, cClock.ClockOut);
            cSRAMClock.ClockOut.Connection = RamClk;

            // Each single-command operation (precharge, load mode register, auto refresh) spends
            // one clock in its state and returns to IDLE; reads and writes run longer fixed
            // sequences.
            StateMachine cStateMachine = new StateMachine(this, "state_controller", cClock);
            cStateMachine.AddState("RESET");
            cStateMachine.AddState("IDLE");
            cStateMachine.AddState("AUTO_RFS_ST");
            cStateMachine.AddState("DPD_ST");
            cStateMachine.AddState("PRECHRG_ST");
            cStateMachine.AddState("LOAD_MR_ST");
            cStateMachine.AddState("ACTIVE_ST");
            cStateMachine.AddState("WAIT_READ_ST");
            cStateMachine.AddState("WAIT_WRITE_ST");
            cStateMachine.AddState("READ_ST");
            cStateMachine.AddState("WRITE_ST");
            cStateMachine.AddState("CAS_DELAY_ST");
            cStateMachine.AddState("WRITE_DATA_ST");
            cStateMachine.AddState("READ_DATA_ST");
            cStateMachine.AddState("WAIT_TWR");
            cStateMachine.AddState("WAIT_TRP");

            // the state machine targets RESET on reset and progresses to idle
            cStateMachine.ResetIn.Connection = SysReset;
            cStateMachine.SetDefaultState("RESET");
            // RESET has no condition on its transition, so it always leads straight to IDLE.
            cStateMachine.StateTransition("RESET", "IDLE"); 

            cStateMachine.StateTransition("IDLE", cRequestCode.BitByName(this, "PRECHARGE"), "PRECHRG_ST");
            cStateMachine.StateTransition("PRECHRG_ST", "IDLE");

            cStateMachine.StateTransition("IDLE", cRequestCode.BitByName(this, "LOAD_MR"), "LOAD_MR_ST");
            cStateMachine.StateTransition("LOAD_MR_ST", "IDLE");

            cStateMachine.StateTransition("IDLE", cRequestCode.BitByName(this, "AUTO_RFS"), "AUTO_RFS_ST");
            cStateMachine.StateTransition("AUTO_RFS_ST", "IDLE");

            // deep power down stays until a wake up is requested
            cStateMachine.StateTransition("IDLE", cRequestCode.BitByName(this, "DEEP_PD"), "DPD_ST");
            cStateMachine.StateTransition("DPD_ST", cRequestCode.BitByName(this, "WAKE_UP"), "IDLE");
            // The explicit self-loop holds DPD_ST on every clock without WAKE_UP; WAKE_UP is
            // decoded only here and has no effect from IDLE.
            cStateMachine.StateTransition("DPD_ST", Operators.NOT(this, cRequestCode.BitByName(this, "WAKE_UP")), "DPD_ST");

            // a read or write request activates the row first
            cStateMachine.StateTransition("IDLE", 
                Operators.OR(this, cRequestCode.BitByName(this, "WRITE"), cRequestCode.BitByName(this, "READ")), "ACTIVE_ST");

            // The branch is chosen from the live decoded SysCmd, so READ or WRITE must still be on
            // SysCmd when the machine reaches ACTIVE_ST. A read is busy for five clocks: ACTIVE,
            // WAIT_READ, READ, CAS_DELAY and READ_DATA, then back to IDLE.
            cStateMachine.StateTransition("ACTIVE_ST", cRequestCode.BitByName(this, "READ"), "WAIT_READ_ST");
            cStateMachine.StateTransition("WAIT_READ_ST", "READ_ST");
            cStateMachine.StateTransition("READ_ST", "CAS_DELAY_ST");
            cStateMachine.StateTransition("CAS_DELAY_ST", "READ_DATA_ST");
            cStateMachine.StateTransition("READ_DATA_ST", "IDLE");

            // A write is busy for six clocks: ACTIVE, WAIT_WRITE, WRITE, WRITE_DATA, WAIT_TWR and
            // WAIT_TRP, then back to IDLE.
            cStateMachine.StateTransition("ACTIVE_ST", cRequestCode.BitByName(this, "WRITE"), "WAIT_WRITE_ST");
            cStateMachine.StateTransition("WAIT_WRITE_ST", "WRITE_ST");

            cStateMachine.StateTransition("WRITE_ST", "WRITE_DATA_ST");
            cStateMachine.StateTransition("WRITE_DATA_ST", "WAIT_TWR");
            cStateMachine.StateTransition("WAIT_TWR", "WAIT_TRP");
            cStateMachine.StateTransition("WAIT_TRP", "IDLE");
            //
            // Now that the state machine is defined, start using it. Attach
            // an assignment mux to each control line
            //

            NodeVector BitZero = Operators.CONST(this, 0, 1);
            NodeVector BitOne = Operators.CONST(this, 1, 1);
            // Each control mux takes its inactive value, 1 here, as its default; an assignment
            // overrides it only in the listed states.
            AssignmentMux cRamClockMux = new AssignmentMux(this, "assign_clk_e", 1,BitOne);

            // the clock enable is high except in deep power down
            cRamClockMux.AddAssignment(cStateMachine.StateCurrent("DPD_ST"), BitZero);
            // The mux output passes through a register on cClock before reaching RamClkE.
            cRamClockMux.RegisterOutput(cClock, false);
            RamClkE.Connection = cRamClockMux.OutputNodes;

            RamCS.Connection = BitZero;

            //ram_ras == 1 'b0 for PRECHARGE, RFSH, LOAD MODE REGISTER or ACTIVE
            AssignmentMux RamRASMux = new AssignmentMux(this, "assign_ram_ras", 1, BitOne);
            // With the CAS and WE muxes below, each state gives one RAS/CAS/WE pattern: ACTIVE
            // 0/1/1, READ 1/0/1, WRITE 1/0/0, PRECHARGE 0/1/0, AUTO_RFS 0/0/1, LOAD_MR 0/0/0 and
            // DPD 1/1/0. Every other state gives 1/1/1.
            RamRASMux.AddAssignment(Operators.OR(this, cStateMachine.StateCurrent("PRECHRG_ST"), cStateMachine.StateCurrent("AUTO_RFS_ST"),
                cStateMachine.StateCurrent("LOAD_MR_ST"), cStateMachine.StateCurrent("ACTIVE_ST")), BitZero);

            RamRASMux.RegisterOutput(cClock, false);
            RamRAS.Connection = RamRASMux.OutputNodes;

            //ram_cas == 1 'b0 for RFSH, LOAD MODE REGISTER or READ, WRITE
            AssignmentMux RamCASMux = new AssignmentMux(this, "assign_ram_cas", 1, BitOne);
            RamCASMux.AddAssignment(Operators.OR(this, cStateMachine.StateCurrent("AUTO_RFS_ST"),
                                        cStateMachine.StateCurrent("LOAD_MR_ST"),
                                        cStateMachine.StateCurrent("READ_ST"), cStateMachine.StateCurrent("WRITE_ST")), BitZero);

            RamCASMux.RegisterOutput(cClock, false);
            RamCAS.Connection = RamCASMux.OutputNodes;

            // ram_we == 1 'b0 for PRECHARGE, LOAD MODE REGISTER, DEEP POWER DOWN and WRITE modes
            AssignmentMux RamWEMux = new AssignmentMux(this, "assign_ram_we", 1, BitOne);
            RamWEMux.AddAssignment(Operators.OR(this, cStateMachine.StateCurrent("PRECHRG_ST"), cStateMachine.StateCurrent("LOAD_MR_ST"),
                                    cStateMachine.StateCurrent("DPD_ST"), cStateMachine.StateCurrent("WRITE_ST") ), BitZero);

            RamWEMux.RegisterOutput(cClock, false);
            RamWE.Connection = RamWEMux.OutputNodes;

            // ram_dm is not used, hold it low
            Utility.SourceExtraBits(this, RamDM, NodeState.Low);

            // This is a registered copy of SysAddr, cleared to zero by SysReset. Of its outputs,
            // only the bits above the RAM address width are used, to build the precharge address.
            ResetReg cSysAddrReg = new ResetReg(this, "sys_addr_reg", cClock,
                SysAddr.Nodes.Count, true, false, false);
            cSysAddrReg.ResetIn.Connection = SysReset;
            cSysAddrReg.ResetTo.Connection = Operators.CONST(this, 0, SysAddr.Nodes.Count);
            cSysAddrReg.InputNodes.Connection = SysAddr;

            ResetReg cSysDataInReg = new ResetReg(this, "sys_data_in_reg", cClock,
                SysDataIn.Nodes.Count, true, false, false);
            cSysDataInReg.ResetIn.Connection = SysReset;
            cSysDataInReg.ResetTo.Connection = Operators.CONST(this, 0, SysDataIn.Nodes.Count);
            cSysDataInReg.InputNodes.Connection = SysDataIn;

            ResetReg cSysDataOutReg = new ResetReg(this, "sys_data_out_reg", cClock,
            SysDataIn.Nodes.Count, true, false, false);
            cSysDataOutReg.ResetIn.Connection = SysReset;
            cSysDataOutReg.ResetTo.Connection = Operators.CONST(this, 0, SysDataIn.Nodes.Count);
            cSysDataOutReg.InputNodes.Connection = SysDataOut;

            ResetReg cSysCmdReg = new ResetReg(this, "sys_cmd_reg", cClock,
            SysCmd.Nodes.Count, true, false, false);
            cSysCmdReg.ResetIn.Connection = SysReset;
            cSysCmdReg.ResetTo.Connection = Operators.CONST(this, 0, SysCmd.Nodes.Count);
            cSysCmdReg.InputNodes.Connection = SysCmd;

            NodeVector nvNotReset = Operators.NOT(this, SysReset);
            NodeVector nvZeroAddr = Operators.CONST(this, 0, RamAddr.Nodes.Count);

            // SysAddr.Subset(this, 0, RamAddr.Width - 1) defines a NodeVector that is size of the input to RamAddr
            NodeVector nvSysAddrLow = SysAddr.Subset(this, 0, RamAddr.Width - 1);
            // The top two SysAddr bits form the bank address; with a 22-bit SysAddr these are bits
            // 20 and 21.
            NodeVector nvBankAddr = SysAddr.Subset(this, SysAddr.Width - 2, SysAddr.Width - 1);

            NodeVector nvModeRegOut = CreateNodeVector("mode_reg_o", RamAddr.Nodes.Count);
            // The mux's default input is its own registered output, so the mode register keeps its
            // value on every clock where neither assignment below applies.
            AssignmentMux cModeRegMux = new AssignmentMux(this, "mode_reg", RamAddr.Nodes.Count, nvModeRegOut);
            cModeRegMux.RegisterOutput(cClock, false);
            nvModeRegOut.Connection = cModeRegMux.OutputNodes;

            cModeRegMux.AddAssignment(SysReset, nvZeroAddr);

            // Inverting both bank bits and ANDing them gives a select that is high only for bank
            // address 00. In LOAD_MR_ST, bank 00 loads this register and any other bank value
            // loads the extended one below.
            NodeVector nvModeSelect = Operators.AND(this, Operators.NOT(this, nvBankAddr));
            cModeRegMux.AddAssignment(
                Operators.AND(this,
                     nvNotReset,
                     cStateMachine.StateCurrent("LOAD_MR_ST"),
                     nvModeSelect),
            nvSysAddrLow);

            NodeVector nvPrecharge = CreateNodeVector("precharge", RamAddr.Width);
            // The top four bits take a 4-bit constant 2, and the remaining Width-4 bits take
            // registered SysAddr bits from RamAddr.Width upward. Because SysAddr is 2*Width-4
            // wide, there are exactly Width-4 of those bits. With Width 13, SysAddr bits 13 to 21
            // fill bits 0 to 8.
            nvPrecharge.ConnectSubset(nvPrecharge.Width - 1, nvPrecharge.Width - 4, Operators.CONST(this, 2, 4), 3, 0);
            nvPrecharge.ConnectSubset(nvPrecharge.Width - 5, 0,
                cSysAddrReg.OutputNodes.Subset(this, nvPrecharge.Width, cSysAddrReg.OutputNodes.Width - 1), 0, nvPrecharge.Width - 5);

            // The precharge pattern is the default, so RamAddr carries it in every state except
            // during reset (all zeros) and in LOAD_MR_ST or ACTIVE_ST, where it carries the low
            // SysAddr bits.
            AssignmentMux cRamAddrReg = new AssignmentMux(this, "ram_addr_reg", RamAddr.Nodes.Count,nvPrecharge);
            cRamAddrReg.RegisterOutput(cClock, false);
            cRamAddrReg.OutputNodes.Connection = RamAddr;

            cRamAddrReg.AddAssignment(SysReset, nvZeroAddr);

            // ANDing with nvNotReset keeps this select low while SysReset is high, so it is never
            // active at the same time as the reset assignment above.
            cRamAddrReg.AddAssignment(Operators.AND(this,
                nvNotReset,
                Operators.OR(this, cStateMachine.StateCurrent("LOAD_MR_ST"), cStateMachine.StateCurrent("ACTIVE_ST"))),
            nvSysAddrLow);

            NodeVector nvExtModeRegOut = CreateNodeVector("ext_mode_reg_o", RamAddr.Nodes.Count);
            AssignmentMux cExtModeRegMux = new AssignmentMux(this, "ext_mode_reg", RamAddr.Nodes.Count, nvExtModeRegOut);
            cExtModeRegMux.RegisterOutput(cClock, false);
            nvExtModeRegOut.Connection = cExtModeRegMux.OutputNodes;

            cExtModeRegMux.AddAssignment(SysReset, nvZeroAddr);

            cExtModeRegMux.AddAssignment(Operators.AND(this,
                nvNotReset,
                cStateMachine.StateCurrent("LOAD_MR_ST"),
                Operators.NOT(this, nvModeSelect)),
            nvSysAddrLow);

            // bank address is taken from the top of the system address
            // when the state is active, read, write, pre-charge or load mode register
            AssignmentMux ba_reg = new AssignmentMux(this, "ba_reg", 2, Operators.CONST(this, 0,2));
            // The default bank is 0. The SysAddr bank bits pass through in ACTIVE, READ, WRITE,
            // WRITE_DATA, PRECHARGE and LOAD_MR. They, like the row bits, come from SysAddr
            // without a register, so SysAddr must stay valid through the operation.
            ba_reg.RegisterOutput(cClock, false);
            ba_reg.AddAssignment(
                Operators.OR(this, 
                    cStateMachine.StateCurrent("ACTIVE_ST"),
                    cStateMachine.StateCurrent("READ_ST"),
                    cStateMachine.StateCurrent("WRITE_ST"),
                    cStateMachine.StateCurrent("PRECHRG_ST"),
                    cStateMachine.StateCurrent("LOAD_MR_ST"),
                    cStateMachine.StateCurrent("WRITE_DATA_ST")
                    ), nvBankAddr);              
            ba_reg.OutputNodes.Connection = RamBA;

            NodeVector data_out_enable = CreateNodeVector("data_out_enable",1);
            // The loop connects each RamDT bit to the one-bit data_out_enable, so all bits carry
            // the same value. That value is 0 in WRITE_ST and 1 otherwise, and it is not
            // registered.
            for (int i = 0; i < RamDT.Nodes.Count; i++)
            {
                data_out_enable.ConnectSubset(RamDT, i, i);
            }

            // state = write_st, out enable
            AssignmentMux oe_mux = new AssignmentMux(this, "oe_reg", 1, BitOne);
            oe_mux.AddAssignment(cStateMachine.StateCurrent("WRITE_ST"), BitZero);
            oe_mux.OutputNodes.Connection = data_out_enable;

            // data read from the RAM is latched in the read state
            RegisterComponent cSysDataRead = new RegisterComponent(this, "data_read_reg",
                cClock, SysDataOut.Width, false, true);
            // RamDIn is captured on clocks when the state is READ_ST; SysDataOut then holds that
            // word until the next read.
            cSysDataRead.InputNodes.Connection = RamDIn;
            cSysDataRead.OutputNodes.Connection = SysDataOut;
            cSysDataRead.EnableNodes.Connection = cStateMachine.StateCurrent("READ_ST");

            // data to the RAM is latched in the active state
            RegisterComponent cRamDataOutReg = new RegisterComponent(this, "data_out_reg",
                cClock, SysDataOut.Width, true, true);
            // SysDataIn is captured in ACTIVE_ST, two clocks before WRITE_ST, so write data must
            // be valid on SysDataIn when the request reaches ACTIVE_ST. RamDOut keeps it
            // afterwards.
            cRamDataOutReg.InputNodes.Connection = SysDataIn;
            cRamDataOutReg.OutputNodes.Connection = RamDOut;
            cRamDataOutReg.EnableNodes.Connection = cStateMachine.StateCurrent("ACTIVE_ST");

            // busy whenever not idle
            SysBusy.Connection = Operators.NOT(this,cStateMachine.StateCurrent("IDLE"));



        }

    }
}
