/*
 * Multiplexer component: a binary select vector picks one of piInputCount equal-width input
 * vectors to copy to DATA_O. CalculateOutput gives this behavior in simulation, and
 * TransformStructureToVerilog writes the matching Verilog case statement. Both give all x for
 * select values past the last input.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    /// <summary>
    /// A multiplexer.
    /// </summary>
    public class Mux: Component
    {
        /// <summary>
        /// Select Nodes.
        /// </summary>
        public NodeVector SelectNodes;

        /// <summary>
        /// Input Nodes Array.
        /// </summary>
        public NodeVector[] InputNodes;

        /// <summary>
        /// Outputs of this multiplixer.
        /// </summary>
        public NodeVector OutputNodes;
        
        public Mux(Component poParentComponent, string psName, int piWidth, int piInputCount)
            :base(poParentComponent, psName)
        {
            // Select width is the bit length of the highest index. Example: 3 inputs give index 2,
            // binary 10, so 2 select bits; 5 inputs give 100, so 3.
            int iSelectWidth = Conversion.IntToBinaryString(piInputCount-1).Length;

            this.OutputNodes = this.CreateNodeVector("DATA_O", piWidth, NodeFlowType.Source);

            // Input vectors are built directly with the NodeVector constructor and named DATA_0_I,
            // DATA_1_I and so on.
            this.InputNodes = new NodeVector[piInputCount];

            for (int i=0; i < piInputCount; i++)
                this.InputNodes[i] = new NodeVector(this, "DATA_" + i.ToString() + "_I", piWidth, NodeFlowType.Sink);

            this.SelectNodes = this.CreateNodeVector("SEL_I", iSelectWidth, NodeFlowType.Sink);
        }

        public override void CalculateOutput()
        {
            string sSelectValue = SelectNodes.NodeVectorAsString;
            int iSelectValue = Conversion.StringBinaryToInt(sSelectValue);
            // Any x in the select makes the whole output x, since the chosen input is unknown. A
            // select past the last input, such as 11 with 3 inputs, also gives all x.
            if (sSelectValue.IndexOf('x') > -1) 
            {
                this.OutputNodes.NodeVectorAsString = new string('x', this.OutputNodes.Nodes.Count);
            }
            else if (iSelectValue < InputNodes.Length)
                OutputNodes.NodeVectorAsString = InputNodes[iSelectValue].NodeVectorAsString;
            else
                OutputNodes.NodeVectorAsString = new String('x', OutputNodes.Nodes.Count);
        }

        /// <summary>
        /// Defines Verilog equivalend of this multiplexer.
        /// </summary>
        /// <returns>True on success false on failure.</returns>
        public override bool TransformStructureToVerilog()
        {
            string sLine = "";
            string sAssignNode = "";
            this.ComponentVerilog.VerilogTraceLog("Starting To Write Mux");

            // Generate case list declaration
            NodeVector oNode;
            // Every source vector is declared reg because the always block assigns it.
            foreach (Object oVS in this.SourceNodeVectors.Values)
            {
                oNode = (NodeVector)oVS;
                this.ComponentVerilog.WriteVerilogText("reg " + oNode.Name + ";", 3);
            }
            this.ComponentVerilog.WriteVerilogSkip();


            // process block sensitivity list
            sLine = "always @(SEL_I,";
            foreach (NodeVector oNV in this.InputNodes)
            {
                sLine = sLine + oNV.Name + ",";
            }
            // Drops the trailing comma and closes the list, giving for example always
            // @(SEL_I,DATA_0_I,DATA_1_I).
            sLine = sLine.Remove(sLine.Length - 1, 1) + ")";
            this.ComponentVerilog.WriteVerilogText(sLine);

            // start process block.
            this.ComponentVerilog.WriteVerilogText("begin");

            sLine = "case (" + this.SelectNodes.Name + ")";
            this.ComponentVerilog.WriteVerilogText(sLine, 1);

            // Write Case List
            sAssignNode = this.OutputNodes.Name;

            for (int i = 0; i < this.InputNodes.Length; i++)
            {
                // Each case label is the index as a binary literal of select width. With 2 select
                // bits, i=2 writes 2'b10 : DATA_O <= DATA_2_I;.
                sLine = this.SelectNodes.Nodes.Count.ToString() + "'b" + Conversion.IntToBinaryString(i, this.SelectNodes.Nodes.Count);
                sLine = sLine + " : " + sAssignNode + " <= ";
                sLine = sLine + this.InputNodes[i].Name + ";";
                this.ComponentVerilog.WriteVerilogText(sLine, 3);
            }

            // Default Case
            string sDefault = new string('x', this.OutputNodes.Nodes.Count);
            // The default arm sets all output bits to x, covering unused select codes and matching
            // the simulation behavior.
            sLine = "default : " + sAssignNode + " <= " + this.OutputNodes.Nodes.Count.ToString() + "'b" + sDefault + ";";
            this.ComponentVerilog.WriteVerilogText(sLine, 3);

            // Write Close Case
            this.ComponentVerilog.WriteVerilogText("endcase", 1);

            // Write Subroutine Close Declaration
            this.ComponentVerilog.WriteVerilogText("end");

            // The Verilog is always reported as written.
            return true;
        }
    }
}
