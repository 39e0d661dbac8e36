namespace RapidHDL
{
    using System;
    using System.Collections;

    /// <summary>
    /// Collects the registers bound to this clock and calls their edge handlers on the matching
    /// edge.
    /// </summary>
    public class ClockComponent : Component
    {
        // when a register is bound to the clock, it is essentiall different gates are prepared
        // for the values / changes that the register will have to change to at the next
        // clock edge.
        // the clock needs to be able to invoke these events on the required edge.

        public delegate void ClockEdgeEvent(bool pblnRisingEdge);

        private ArrayList oRegisters;
        private ArrayList oRisingEdgeEvents;
        private ArrayList oFallingEdgeEvents;

        public NodeVector ClockIn;
        public NodeVector ClockOut;

        internal ArrayList Registers { get { return oRegisters; } }

        public ClockComponent(Component poParentComponent, String psName)
            : base(poParentComponent, psName)
        {
            this.oRegisters = new ArrayList();
            this.oRisingEdgeEvents = new ArrayList();
            this.oFallingEdgeEvents = new ArrayList();

            this.ClockIn = base.CreateNodeVector("CLK_I", 1, NodeFlowType.Sink);
            this.ClockOut = base.CreateNodeVector("CLK_O", 1, NodeFlowType.Source);
        }

        public void LinkRegister(RegisterComponent oRegisterComponent)
        {
            // A register linked twice is skipped, so its handler runs only once per edge.
            if (!this.oRegisters.Contains(oRegisterComponent))
            {
                this.oRegisters.Add(oRegisterComponent);

                // create a delegate out of the component method
                if (oRegisterComponent.RisingEdge == true)
                    this.oRisingEdgeEvents.Add(new ClockEdgeEvent(oRegisterComponent.ClockEdgeEvent));
                else
                    this.oFallingEdgeEvents.Add(new ClockEdgeEvent(oRegisterComponent.ClockEdgeEvent));
            }
        }

        public void RisingEdge()
        {
            // move all registers that have a rising edge on their value gate
            foreach (ClockEdgeEvent oClockEdgeEvent in this.oRisingEdgeEvents)
            {
                // Handlers run in the order their registers were linked.
                oClockEdgeEvent(true /* rising */);
            }
        }

        public void FallingEdge()
        {
            // move all registers that have a falling edge on their value gate
            foreach (ClockEdgeEvent oClockEdgeEvent in this.oFallingEdgeEvents)
            {
                oClockEdgeEvent(false /* falling */);
            }
        }

        /// <summary>
        /// Created for testing - toggles the clock
        /// </summary>
        public void ToggleClock()
        {
            Node clockOutNode;

            // ClockOut is created 1 bit wide, so node 0 is its only node.
            clockOutNode = (Node)ClockOut.Nodes[0];

            // test - toggle the clock.
            if (clockOutNode.NodeState == NodeState.High)
            {
                // The node state is set before the handlers run, so a handler that reads CLK_O
                // sees the new level.
                clockOutNode.NodeState = NodeState.Low;
                this.FallingEdge();
            }
            else
            {
                clockOutNode.NodeState = NodeState.High;
                this.RisingEdge();
            }
        }

        public override bool TransformStructureToVerilog()
        {
            string sVerilog;
            // The clock passes CLK_I straight through as CLK_O. The text is written at indent
            // level 1.
            sVerilog = "assign CLK_O = CLK_I;";

            this.ComponentVerilog.WriteVerilogText(sVerilog, 1);

            return true;
        }
    }
}
