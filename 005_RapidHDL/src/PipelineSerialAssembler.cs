using System.Collections.Generic;

namespace RapidHDL
{
    /// <summary>
    /// Inverse of PipelineSerializer: puts piWords narrow words, each carrying its data bits and
    /// its word index above them, back together into one wide output word.
    /// </summary>
    public class PipelineSerialAssembler : Component
    {
        public PipelineBus InputBus;
        public PipelineBus OutputBus;
        public StateMachine oStateMachine;
        public NodeVector nvAddress;

        PipelineStage oOutputStage;

        ClockComponent oClock;
        NodeVector nvReset;

        int iDataWidth;
        int iWords;

        public PipelineSerialAssembler(Component poParentComponent, string psName,
            ClockComponent poClock, NodeVector pnvReset, int piInputWidth, int piDataWidth,
            int piAddressWidth, int piWords)
            : base(poParentComponent, psName)
        {
            oClock = poClock;
            nvReset = pnvReset;
            iDataWidth = piDataWidth;
            iWords = piWords;

            InputBus = new PipelineBus(this, "input_bus", piInputWidth);

            // The word index sits just above the data bits, as PipelineSerializer writes it.
            nvAddress = CreateNodeVector("address", piAddressWidth);
            nvAddress.Join(InputBus.Data.Subset(this, piDataWidth, piDataWidth + piAddressWidth - 1));

            oOutputStage = new PipelineStage(this, "output_stage", poClock, pnvReset, piDataWidth * piWords);

            OutputBus = new PipelineBus(this, "output_bus", piDataWidth * piWords);
            OutputBus.Join(oOutputStage.OutputBus);
        }

        public override void GenerateStructure()
        {
            int iLast = iWords - 1;
            string sLastHeld = "state_" + (iLast - 1).ToString();

            // state_i: words 0 to i are held. state_final: the packet has just gone to the output
            // stage. state_stall, state_stall_final: waiting for the final word while the output
            // stage stalls, without or with the final word on the input.
            List<string> lStates = new List<string>();
            lStates.Add("state_reset");
            for (int i = 0; i < iLast; i++)
                lStates.Add("state_" + i.ToString());
            lStates.Add("state_final");
            lStates.Add("state_stall");
            lStates.Add("state_stall_final");

            oStateMachine = new StateMachine(this, "state_machine", oClock);
            oStateMachine.ResetIn.Join(nvReset);
            foreach (string sState in lStates)
                oStateMachine.AddState(sState);
            // With no transition taken the machine falls back to state_reset, so a word with an
            // unexpected index drops the packet.
            oStateMachine.SetDefaultState("state_reset");

            // The output stage stalls only while it holds a packet that downstream will not take.
            NodeVector nvOutputStall = oOutputStage.InputBus.Stall;
            NodeVector nvWaitFinal = Operators.OR(this, oStateMachine.StateCurrent(sLastHeld),
                oStateMachine.StateCurrent("state_stall"), oStateMachine.StateCurrent("state_stall_final"));

            // The final word goes straight into the output stage, so it must wait on the input
            // while that stage is full.
            InputBus.Stall.Join(Operators.AND(this, nvWaitFinal, nvOutputStall));

            NodeVector nvAccept = Operators.AND(this, InputBus.DataReady, Operators.NOT(this, InputBus.Stall));
            NodeVector nvFinal = Operators.AND(this, InputBus.DataReady, Operators.EQ(this, iLast, nvAddress));

            // nvWords[i] is high when word i is taken from the input this clock.
            NodeVector[] nvWords = new NodeVector[iWords];
            for (int i = 0; i < iWords; i++)
                nvWords[i] = Operators.AND(this, nvAccept, Operators.EQ(this, i, nvAddress));

            // Word 0 starts a new packet from any state.
            foreach (string sState in lStates)
                oStateMachine.StateTransition(sState, nvWords[0], "state_0");

            NodeVector nvIdle = Operators.NOT(this, InputBus.DataReady);

            for (int i = 0; i < iLast; i++)
            {
                string sState = "state_" + i.ToString();

                // Any word i taken is held; one that arrives out of order only lands in a packet
                // that is dropped or restarted.
                ResetReg oWordReg = new ResetReg(this, "word_reg_" + i.ToString(), oClock, iDataWidth, true, true, false);
                oWordReg.ResetIn.Join(nvReset);
                oWordReg.ResetTo.Join(0);
                oWordReg.InputNodes.ConnectSubset(InputBus.Data, 0, iDataWidth - 1);
                oWordReg.EnableNodes.Join(nvWords[i]);
                oWordReg.OutputNodes.ConnectSubset(oOutputStage.InputBus.Data, i * iDataWidth, (i + 1) * iDataWidth - 1);

                if (i < iLast - 1)
                {
                    oStateMachine.StateTransition(sState, nvWords[i + 1], "state_" + (i + 1).ToString());
                    oStateMachine.StateTransition(sState, nvIdle, sState);
                }
            }

            // While waiting for the final word, a stall only records whether that word is already
            // on the input; with no stall and no word the wait goes on in the last held state.
            NodeVector nvStallFinal = Operators.AND(this, nvOutputStall, nvFinal);
            NodeVector nvStallWait = Operators.AND(this, nvOutputStall, Operators.NOT(this, nvFinal));
            NodeVector nvWaitIdle = Operators.NOT(this, Operators.OR(this, nvOutputStall, InputBus.DataReady));

            foreach (string sState in new string[] { sLastHeld, "state_stall", "state_stall_final" })
            {
                oStateMachine.StateTransition(sState, nvWords[iLast], "state_final");
                oStateMachine.StateTransition(sState, nvStallFinal, "state_stall_final");
                oStateMachine.StateTransition(sState, nvStallWait, "state_stall");
                oStateMachine.StateTransition(sState, nvWaitIdle, sLastHeld);
            }

            // The final word fills the top of the output word, the held words the rest.
            oOutputStage.InputBus.Data.ConnectSubset(iLast * iDataWidth, iWords * iDataWidth - 1, InputBus.Data, 0, iDataWidth - 1);
            oOutputStage.InputBus.DataReady.Join(Operators.AND(this, nvWaitFinal, nvWords[iLast]));
        }
    }
}
