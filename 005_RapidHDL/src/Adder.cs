/*
 * Models an adder as a component: inputs A and B, plus an optional one-bit carry-in, are summed
 * onto an output vector whose width is one more than the value WidestNodeVector gives for A and B,
 * so the top output bit holds the carry out. The component is realised only by emitting one
 * Verilog continuous assignment, and starting simulation on it throws.
 */
using System;


namespace RapidHDL
{
    public class Adder : Component
    {
        //**********************************************
        // Nodes
        //**********************************************
        public NodeVector InputNodesA;
        public NodeVector InputNodesB;
        public NodeVector OutputNodes;
        /// <summary>
        /// Null unless the constructor was asked for a carry; TransformStructureToVerilog checks
        /// for null before adding the carry term.
        /// </summary>
        public NodeVector Carry;

        //**********************************************
        // Constructor
        //**********************************************

        public Adder(Component poParentComponent, string psName, int piWidthA, int piWidthB, bool pbCarry)
            : base(poParentComponent, psName)
        {
            InputNodesA = this.CreateNodeVector("InA", piWidthA, NodeFlowType.Sink);
            InputNodesB = this.CreateNodeVector("InB", piWidthB, NodeFlowType.Sink);
            if (pbCarry)
            {
                Carry = this.CreateNodeVector("Carry", 1, NodeFlowType.Sink);
            }

            // The extra bit keeps the carry out: with 4-bit inputs, 15 + 15 + 1 = 31, which needs
            // 5 bits.
            OutputNodes = this.CreateNodeVector("Out", Utility.WidestNodeVector(InputNodesA, InputNodesB) + 1, NodeFlowType.Source);
            OutputNodes.ForcedNodeStructure = NetStructure.Output;
        }

        //**********************************************
        // Simulation
        //**********************************************
        public override bool InitializeSimulation()
        {
            throw new Exception("Not Implemented yet");
        }

        //**********************************************
        // Verilog
        //**********************************************

        public override bool TransformStructureToVerilog()
        {
            string sVerilog = "";
            string sText;

            sText = "assign " + OutputNodes.Name + " = " + InputNodesA.Name + " + " + InputNodesB.Name;

            if (Carry != null) sText += " + " + Carry.Name;

            sText = sText + ";";

            this.ComponentVerilog.WriteVerilogText(sText, 1);

            return true;
        }

    }
}
