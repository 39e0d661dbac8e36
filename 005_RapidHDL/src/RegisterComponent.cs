using System;

namespace RapidHDL
{
    /// <summary>
    /// Clocked register: latches DATA_I on its clock edge (only while ENABLE_I is high, when it
    /// has an enable) and drives the held value on DATA_O.
    /// </summary>
    public class RegisterComponent : Component
    {
        public NodeVector InputNodes;
        public NodeVector OutputNodes;
        public NodeVector EnableNodes;
        public NodeVector ClockNodes;
        public bool RisingEdge;

        private ClockComponent oClock;
        private string sValue;
        private string sNextValue;

        public RegisterComponent(Component poParentComponent, string psName, ClockComponent poClock, int piWidth, bool pbRisingEdge, bool pbEnable)
            : base(poParentComponent, psName)
        {
            RegisteredComponent = true;
            RisingEdge = pbRisingEdge;
            InputNodes = CreateNodeVector("DATA_I", piWidth, NodeFlowType.Sink);
            OutputNodes = CreateNodeVector("DATA_O", piWidth, NodeFlowType.Source);
            // Without an enable there is no ENABLE_I port, so no sink is left floating.
            if (pbEnable)
                EnableNodes = CreateNodeVector("ENABLE_I", 1, NodeFlowType.Sink);
            ClockNodes = CreateNodeVector("CLK_I", 1, NodeFlowType.Sink);
            ClockNodes.Connection = poClock.ClockOut;
            sValue = new string('x', piWidth);
            sNextValue = sValue;
            oClock = poClock;
            oClock.LinkRegister(this);
        }

        /// <summary>
        /// Every register of this clock and edge takes its next value before any of them
        /// drives its output, so a register fed by another one gets that register's old value.
        /// </summary>
        public void ClockEdgeEvent(bool pbRisingEdge)
        {
            foreach (RegisterComponent oRegister in oClock.Registers)
            {
                if (oRegister.RisingEdge != RisingEdge) continue;
                if (oRegister != this) break;
                foreach (RegisterComponent oSample in oClock.Registers)
                    if (oSample.RisingEdge == RisingEdge) oSample.SampleInput();
                break;
            }
            sValue = sNextValue;
            SimulationDestabilizeComponent();
            SimulationStabilizeComponent();
        }

        private void SampleInput()
        {
            // An undefined enable holds the register, as a low one does.
            if (EnableNodes == null || EnableNodes[0].NodeState == NodeState.High)
                sNextValue = InputNodes.NodeVectorAsString;
            else
                sNextValue = sValue;
        }

        public override void CalculateOutput()
        {
            OutputNodes.NodeVectorAsString = sValue;
        }

        public override bool InitializeSimulation()
        {
            SimulationDestabilizeComponent();
            SimulationStabilizeComponent();
            return true;
        }

        public override bool TransformStructureToVerilog()
        {
            ComponentVerilog.WriteVerilogText("reg " + ComponentVerilog.NodeVectorAsVerilogBitVectorDeclaration(OutputNodes) + ";", 2);
            ComponentVerilog.WriteVerilogSkip();
            ComponentVerilog.WriteVerilogText("always @(" + (RisingEdge ? "posedge " : "negedge ") + ClockNodes.Name + ")");
            if (EnableNodes != null)
                ComponentVerilog.WriteVerilogText("if (" + EnableNodes.Name + ")", 1);
            ComponentVerilog.WriteVerilogText(OutputNodes.Name + " <= " + InputNodes.Name + ";", 2);
            return true;
        }
    }
}
