/*
 * Generates a microcoded controller. A PC register addresses a ROM built from the MicroCoreTable,
 * and each word loads into a data register. The two top bits of a word choose jump, branch, done
 * or control, and the rest form an operand that serves as control-line code, status-bit select or
 * jump target. A five-state machine steps through fetch, jump and branch skipping and gates the
 * decoded control lines. GenerateStructure builds this logic and must run before AddSignalViews.
 * The Signal methods drive and show signals by the names that AddSignalSources and AddSignalViews
 * register.
 */
using System;

namespace RapidHDL
{
	/// <summary>
	/// Microcode core: a microcode ROM with a program counter, data register and
	/// a state machine controlling jumps, branches and control lines.
	/// </summary>
	internal class MicroCoreComponent : Component
	{
		private MicroCoreTable oTable;	

		public NodeVector O_PC_NEXT;		

		public NodeVector I_InstructionReg;
		/// <summary>
		/// Keyed by the control-state name plus "_O"; GenerateStructure looks the lines up with the
		/// same suffix.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, NodeVector> O_ControlLines = new System.Collections.Generic.Dictionary<string, NodeVector>();
		/// <summary>
		/// Keyed by the status-bit name plus "_I", matching the lookup when the status mux is
		/// wired.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, NodeVector> I_StatusBits = new System.Collections.Generic.Dictionary<string, NodeVector>();

		private int iAddrWidth = 0;
		private int iDataWidth = 0;

		//note a system component needs to know how to hook a clock element since the clock may have been generated earlier
		private ClockComponent oClock;
		private NodeVector nvReset;

		private ResetReg oDataReg;
		private ResetReg oPCReg;

		//control variables
		private StateMachine oStateMachine;
		private NodeVector nvJump;
		private NodeVector nvBranch;
		private NodeVector nvDone;
		private NodeVector nvControl;

		public MicroCoreComponent (Component poParentComponent, string psName, MicroCoreTable poTable,
			ClockComponent poClock, NodeVector pnvReset) : base (poParentComponent, psName)
		{
			this.oTable = poTable;

			//Width by ControlWords
			this.iDataWidth = this.oTable.Width;
			// The address width is the number of bits needed for the last ROM index, Count - 1.
			// The PC register, the IR_I input and the PC mux all use this width.
			this.iAddrWidth = Conversion.MinBitWidth(this.oTable.ROM.Count - 1);

			this.I_InstructionReg = CreateNodeVector ("IR_I", this.iAddrWidth);

			this.O_PC_NEXT = CreateNodeVector ("PC_NEXT_O", 1);

			foreach (string sName in this.oTable.ControlStates.Keys)
			{
				string sNameO = sName + "_O";
				NodeVector nvControl = CreateNodeVector(sNameO, 1);


				// store away output connections
				this.O_ControlLines.Add(sNameO, nvControl);
			}

			foreach (string sName in this.oTable.StatusBits.Keys)
			{
				string sNameI = sName + "_I";
				NodeVector nvStatus = CreateNodeVector(sNameI, 1);

				// store away input connections
				this.I_StatusBits.Add(sNameI, nvStatus);
			}

			this.oClock = poClock;
			this.nvReset = pnvReset;
		}

		public override void GenerateStructure ()
		{		
			// Both registers reset to 0 from nvReset, so the PC starts at ROM address 0.
			this.oDataReg = new ResetReg (this, "udr", this.oClock, this.iDataWidth, false, true, false);
			this.oDataReg.ResetIn.Join(this.nvReset);
			this.oDataReg.ResetTo.Join(0);

			this.oPCReg = new ResetReg (this, "upc", this.oClock, this.iAddrWidth, false, true, false);
			this.oPCReg.ResetIn.Join(this.nvReset);
			this.oPCReg.ResetTo.Join(0);		   
      
			ALUComponent oIncALU = new ALUComponent (this, "inc_pc", ALUType.Inc, this.iAddrWidth);

			ROM oROM = new ROM (this, "uROM", this.iDataWidth, this.oTable.ROM.Count);
			oROM.AddTable(this.oTable.ROM);		

			// Gives one decoder output per control state; each control line takes the output at
			// its table value.
			Decoder oControlStateDecode = new Decoder (this, "ctl_decode",
				Conversion.MinBitWidth(this.oTable.ControlStates.Count - 1), 
				this.oTable.ControlStates.Count);
			
			// One-bit mux over the status inputs, selected by the operand bits.
			Mux oStatusBitInputMux = new Mux (this, "status_mux", 1, this.oTable.StatusBits.Count);

			// PC source: input 0 is IR_I, input 1 is PC + 1 from the incrementer, and input 2 is
			// the operand bits used as a jump target.
			Mux oPCReplacementMux = new Mux (this, "pc_mux", this.iAddrWidth, 3);

			//internal signals
			NodeVector nvK15andK14;
			nvK15andK14 = CreateNodeVector("C_inst_bit_high", 1);

			NodeVector nvK14andK13;
			nvK14andK13 = CreateNodeVector("C_inst_bit_low", 1);

			NodeVector nvICBus;
			nvICBus = CreateNodeVector("dr_out", this.iDataWidth - 2);

			NodeVector nvDisable;
			nvDisable = CreateNodeVector("C_disable_ctl", 1);

			NodeVector nvLatchReg;
			nvLatchReg = CreateNodeVector("C_latch_dr", 1);

			NodeVector nvLatchPC;
			nvLatchPC = CreateNodeVector("C_latch_pc", 1);

			NodeVector nvStatusOut;
			nvStatusOut = CreateNodeVector("C_status", 1);

			// Bits W-1 and W-2 of the data register hold the instruction type, and bits 0 to W-3
			// form the operand bus.
			nvK15andK14.Join(this.oDataReg.OutputNodes[this.iDataWidth-1, this.iDataWidth-1]);
			nvK14andK13.Join(this.oDataReg.OutputNodes[this.iDataWidth-2, this.iDataWidth-2]);
			nvICBus.Join(this.oDataReg.OutputNodes[0, this.iDataWidth - 3]);
			// Both enables are driven further down from the state machine, and the PC shares the
			// data register's enable.
			nvLatchReg.Join(this.oDataReg.EnableNodes);
			nvLatchPC.Join(this.oPCReg.EnableNodes);
			nvStatusOut.Join(oStatusBitInputMux.OutputNodes);

			foreach (string sName in this.oTable.ControlStates.Keys)
			{
				int iVal = this.oTable.ControlStates[sName];

				string sNameEN = sName + "_enable";

				//Build a bit gate for ctl signal
				AndGate oAndGate = new AndGate(this, sNameEN, 2);				
				// A control line is high only when the operand decodes to its value and nvDisable
				// is high. Below, nvDisable is set to state_dr combined with a control or done
				// instruction.
				oAndGate.InputNodes[0, 0].Join(oControlStateDecode.OutputNodes[iVal, iVal]);
				oAndGate.InputNodes[1, 1].Join(nvDisable);
				oAndGate.OutputNodes.Join(this.O_ControlLines[sName + "_O"]); //connect to instance variable.
			}

			foreach (string sInput in this.oTable.StatusBits.Keys)
			{
				int iVal = this.oTable.StatusBits[sInput];

				//Connect input nodes to mux
				this.I_StatusBits[sInput + "_I"].Join(oStatusBitInputMux.InputNodes[iVal]);
			}

			oStatusBitInputMux.SelectNodes.Join(nvICBus);

			oPCReplacementMux.InputNodes[0].Join(this.I_InstructionReg);
			oPCReplacementMux.InputNodes[1].Join(oIncALU.O_A);

			//feed the PC into the incrementing ALU
			oIncALU.I_A.Join(this.oPCReg.OutputNodes);
      
			oPCReplacementMux.InputNodes[2].Join(nvICBus);
			oPCReplacementMux.OutputNodes.Join(this.oPCReg.InputNodes);
			// Fetch loop: the PC addresses the ROM, the ROM word loads into the data register, and
			// the incrementer computes PC + 1 from the PC output.
			this.oPCReg.OutputNodes.Join(oROM.I_Address);

			this.oDataReg.InputNodes.Join(oROM.O_Value);

			oControlStateDecode.InputNodes.Join(nvICBus);

			//state machine for the reset, instruction, data, jump and skip branch states
			this.oStateMachine = new StateMachine (this, "state_ctlr", this.oClock);
			this.oStateMachine.ResetIn.Join(this.nvReset);
			this.oStateMachine.AddState ("state_reset");
			this.oStateMachine.AddState ("state_dr");
			this.oStateMachine.AddState ("state_jump");
			this.oStateMachine.AddState ("state_skip_branch");
			this.oStateMachine.AddState ("state_ir");
			this.oStateMachine.SetDefaultState ("state_reset");
            
			// Decodes the two top data-register bits, with bit W-1 first: 10 is jump, 11 is
			// branch, 01 is done and 00 is control.
			this.nvJump = nvK15andK14 & !nvK14andK13;
			this.nvBranch = nvK15andK14 & nvK14andK13;
			this.nvDone = !nvK15andK14 & nvK14andK13;
			this.nvControl = !nvK15andK14 & !nvK14andK13;

			// From state_dr, a jump passes through state_jump, and a branch with status low passes
			// through state_skip_branch. Done returns to state_ir, while control, or a branch with
			// status high, stays in state_dr.
			this.oStateMachine.StateTransition("state_reset", "state_ir");
			this.oStateMachine.StateTransition("state_ir", "state_dr");
			this.oStateMachine.StateTransition("state_dr", nvJump, "state_jump");
			this.oStateMachine.StateTransition("state_jump", "state_dr");
			this.oStateMachine.StateTransition("state_dr", nvBranch & !nvStatusOut, "state_skip_branch");
			this.oStateMachine.StateTransition("state_skip_branch", "state_dr");
			this.oStateMachine.StateTransition("state_dr", nvDone, "state_ir");
			this.oStateMachine.StateTransition("state_dr", nvControl, "state_dr");
			this.oStateMachine.StateTransition("state_dr", nvBranch & nvStatusOut, "state_dr");

			nvDisable.Join(this.oStateMachine.StateCurrent("state_dr") & (nvControl | nvDone));
			// Both registers latch on every clock except in state_reset.
			nvLatchReg.Join(!this.oStateMachine.StateCurrent("state_reset"));
			nvLatchPC.Join(nvLatchReg);

			// The PC mux select defaults to 0 (IR_I), so state_ir loads the start address.
			// State_dr and state_skip_branch pick 1 (PC + 1), and state_jump picks 2 (the
			// operand).
			AssignmentMux oPCNodeSelMux = new AssignmentMux (this, "ir_state_mux",
				2, Operators.CONST(this, 0, 2));
			oPCNodeSelMux.OutputNodes.Join(oPCReplacementMux.SelectNodes);
			oPCNodeSelMux.AddAssignment(this.oStateMachine.StateCurrent("state_dr"), Operators.CONST(this, 1, 2));
			oPCNodeSelMux.AddAssignment(this.oStateMachine.StateCurrent("state_skip_branch"), Operators.CONST(this, 1, 2));
			oPCNodeSelMux.AddAssignment(this.oStateMachine.StateCurrent("state_jump"), Operators.CONST(this, 2, 2));

			//simple check for a sink on extra bit
			Utility.SourceExtraBits(this, oPCReplacementMux.InputNodes[2], NodeState.Low);

			//use to control outside events
			this.O_PC_NEXT.Join(this.oStateMachine.StateCurrent("state_ir"));
		}

		/// <summary>
		/// Registers IR_I and each status input as external sources prefixed with the component
		/// name. SignalAddress and SignalStatusBit rebuild these same names.
		/// </summary>
		public void AddSignalSources ()
		{
			//prefaced with component path
			RapidHardware.SystemInterface.AddSignalSource(Name + "_IR", I_InstructionReg, 0);

			foreach (string sName in this.I_StatusBits.Keys)
			{
				RapidHardware.SystemInterface.AddSignalSource(Name + "_" + sName, this.I_StatusBits[sName], 0);
			}
		}

		/// <summary>
		/// Reads the registers, instruction-type nets and state machine set up by
		/// GenerateStructure, so it must follow that call. Every view is hidden, and the names are
		/// the ones SignalDisplay asks for.
		/// </summary>
		public void AddSignalViews ()
		{
			bool bDebug = false;
			SignalView oSignalView;

			if (!bDebug)
			{
				foreach (string sName in this.O_ControlLines.Keys)
				{
					oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_" + sName, this.O_ControlLines[sName]);
					oSignalView.Hidden = true;
				}

				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_dr", oDataReg.OutputNodes);
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_pc", oPCReg.OutputNodes);
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_jump", this.nvJump);
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_branch", this.nvBranch);
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_done", this.nvDone);
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_control", this.nvControl);
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_state_reset", this.oStateMachine.StateCurrent("state_reset"));
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_state_dr", this.oStateMachine.StateCurrent("state_dr"));
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_state_jump", this.oStateMachine.StateCurrent("state_jump"));
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_state_skip_branch", this.oStateMachine.StateCurrent("state_skip_branch"));
				oSignalView.Hidden = true;
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_state_ir", this.oStateMachine.StateCurrent("state_ir"));
				oSignalView.Hidden = true;
			}
			else
			{
				oSignalView = RapidHardware.SystemInterface.AddSignalView(Name + "_state_ir", this.oStateMachine.StateCurrent("state_ir"));
				oSignalView.Hidden = true;
			}
		}

		/// <summary>
		/// Prints the registers as unsigned numbers and the state, instruction-type and
		/// control-line views as binary, each group between echoed headers.
		/// </summary>
		public void SignalDisplay (HardwareScript poScript, int piClockTime)
		{
			poScript.Echo (piClockTime, Name + " Registers");
			poScript.SignalView (piClockTime, Name + "_dr", SignalFormat.Unsigned);
			poScript.SignalView (piClockTime, Name + "_pc", SignalFormat.Unsigned);
			poScript.Echo (piClockTime, "---");
			poScript.Echo (piClockTime, Name + " State");
			poScript.SignalView (piClockTime, Name + "_state_reset", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_state_dr", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_state_jump", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_state_skip_branch", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_state_ir", SignalFormat.Binary, "1");
			poScript.Echo (piClockTime, "---");
			poScript.Echo (piClockTime, Name + " Instruction Type");
			poScript.SignalView (piClockTime, Name + "_jump", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_branch", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_done", SignalFormat.Binary, "1");
			poScript.SignalView (piClockTime, Name + "_control", SignalFormat.Binary, "1");
			poScript.Echo (piClockTime, "---");
			poScript.Echo (piClockTime, "Control Lines Out");
        
			foreach (string sName in this.O_ControlLines.Keys)
			{
				poScript.SignalView (piClockTime, Name + "_" + sName, SignalFormat.Binary, "1");
			}

			poScript.Echo (piClockTime, "_______________________________________________________");
		}

		public void SignalAddress (HardwareScript poScript, int piClockTime, int piValue)
		{
			//external signalling
			poScript.SignalOut (piClockTime, Name + "_IR", piValue.ToString(), SignalFormat.Unsigned);
		}
    
		/// <summary>
		/// psStatusBit is the bare status name; the "_I" suffix is added to match the source name
		/// from AddSignalSources.
		/// </summary>
		public void SignalStatusBit (HardwareScript poScript, int piClockTime, string psStatusBit, int piValue)
		{
			//External signalling
			poScript.SignalOut (piClockTime, Name + "_" + psStatusBit + "_I", piValue.ToString(), SignalFormat.Unsigned);
		}
	}
}
