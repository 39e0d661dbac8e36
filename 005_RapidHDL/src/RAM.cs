/*
 * A clocked memory component whose only working output is Verilog. The constructor creates data,
 * address, control and clock ports. It sizes the address from the depth and wires the clock port
 * to the given ClockComponent's output. The generated Verilog declares a memory array and writes
 * it on the chosen clock edge when WRITE is high. Reads are a continuous assign from a registered
 * copy of the address.
 */
using System;
namespace RapidHDL
{
    public class RAM : Component
    {

        public NodeVector I_DATA;
        public NodeVector O_DATA;
        public NodeVector I_ENABLE;
        public NodeVector I_CLK;
        public NodeVector I_ADDRESS;
        public NodeVector I_WRITE;
        public NodeVector I_READ;

        public ClockComponent ClockIn;
        public Boolean RisingEdge;
        
        private int iDataWidth;
        private int iDepth;

        public RAM(Component poParentComponent, string psName, 
            ClockComponent poClockIn, int piDataWidth, int piDepth, Boolean pbRisingEdge)
            : base(poParentComponent, psName)
        {
            // Marks the memory as clocked.
            RegisteredComponent = true;
            RisingEdge = pbRisingEdge;
            iDataWidth = piDataWidth;
            I_DATA = CreateNodeVector("DATA_I", iDataWidth, NodeFlowType.Sink);
            O_DATA = CreateNodeVector("DATA_O", iDataWidth, NodeFlowType.Source);

			I_CLK = CreateNodeVector("CLK_I", 1, NodeFlowType.Sink);
			// The address width comes from the depth alone, and the generated register declaration
			// for the address reuses this width.
			I_ADDRESS = CreateNodeVector("ADDR_I", Conversion.MinBitWidth(piDepth), NodeFlowType.Sink);
			I_WRITE = CreateNodeVector("WRITE_I", 1, NodeFlowType.Sink);
			I_READ = CreateNodeVector("READ_I", 1, NodeFlowType.Sink);

            ClockIn = poClockIn;
            // The clock port is connected internally, so callers do not wire I_CLK themselves.
            I_CLK.Connection = ClockIn.ClockOut;

            I_ENABLE = CreateNodeVector("ENABLE_I", 1, NodeFlowType.Sink);
           
            iDepth = piDepth;
        }

        public override void GenerateStructure()
        {
           
        }

      
        public override void CalculateOutput()
        {
        }

        public virtual void ClockEdgeEvent(Boolean pblnRisingEdge)
        {
            throw new Exception("Not Implemented yet");
        }

        public override Boolean InitializeSimulation()
        {
            throw new Exception("Not Implemented yet");
        }

      

        public override Boolean TransformStructureToVerilog()
        {

            string sRead = "";
            int iMaxData = iDataWidth - 1;
            int iMaxDepth = iDepth - 1;
            this.ComponentVerilog.WriteVerilogText("//synthesis attribute ram_style of memory is block");
			// A one-bit width gives a scalar memory; for example, width 8 and depth 16 give "reg
			// [7:0] memory[0:15];".
			if(iMaxData > 0)
            {
                this.ComponentVerilog.WriteVerilogText("reg [" + iMaxData.ToString() + ":0] memory[0:" + iMaxDepth.ToString() + "];");
            }
            else this.ComponentVerilog.WriteVerilogText("reg  memory[0:" + iMaxDepth.ToString() + "];");
            
            {
                int iMaxAddress = I_ADDRESS.Width - 1;
                this.ComponentVerilog.WriteVerilogText("reg [" + iMaxAddress.ToString() + ":0] bramblock_address;");
            }
            this.ComponentVerilog.WriteVerilogSkip();

            // RisingEdge picks posedge or negedge, producing, for example, "always @(posedge
            // <clock port name>)".
            sRead = "always @(";
            if (RisingEdge) sRead += "posedge";
            else sRead += "negedge";
            sRead += " " + I_CLK.Name + ")";
            this.ComponentVerilog.WriteVerilogText(sRead);
            this.ComponentVerilog.WriteVerilogText("begin");
            // The address is registered and the read is a continuous assign from it, so read data
            // follows the address one clock edge later; writes go to the address given with the data.
            this.ComponentVerilog.WriteVerilogText("bramblock_address <= " + I_ADDRESS.Name + ";", 2);

            this.ComponentVerilog.WriteVerilogText("if (" + I_WRITE.Name + ")", 3);
            this.ComponentVerilog.WriteVerilogText("begin", 3);
            this.ComponentVerilog.WriteVerilogText("memory[" + I_ADDRESS.Name + "] <= " + I_DATA.Name + ";", 4);
            this.ComponentVerilog.WriteVerilogText("end", 3);

            this.ComponentVerilog.WriteVerilogText("end");
            this.ComponentVerilog.WriteVerilogText("assign " + O_DATA.Name + " = memory[bramblock_address];", 2);

            return true;
        }
    }
}
