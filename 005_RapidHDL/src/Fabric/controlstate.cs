/*
 * Represents a named control state inside a container block as a one-bit output and input pair
 * created on that block. Activating the state joins its output into a block's control input.
 * Joining an output to an input through the state makes the state drive the select created for
 * that connection. GenerateStructure ties the pair to one shared STATE_ node.
 */
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
	public class ControlState
	{
		string sName;
		ContainerBlock bkParentBlock;
		Output oOutput;
		Input oInput;
		Dictionary<string, ControlInput> dicControlInputs = new Dictionary<string, ControlInput>();


		public ControlState(ContainerBlock pbkParentBlock, string psName)
		{
			bkParentBlock = pbkParentBlock;
			sName = psName;
			oOutput = pbkParentBlock.CreateOutput(psName + "_O", 1);
			oInput = pbkParentBlock.CreateInput(psName + "_I", 1);
			oInput.IgnoreConnectionError = true;
		}


		public Input Input
		{
			get { return oInput; }
		}


		public Output Output
		{
			get { return oOutput; }
		}


		public string Name
		{
			get { return sName; }
		}


		public override string ToString()
		{
			return bkParentBlock.ToString() + "." + sName;
		}


		internal string ValidateStructure()
		{
			return "";
		}


		public void Activate(string psBlockName, string psControlName)
		{
			Block oBlock = bkParentBlock.Blocks[psBlockName];
			ControlInput oControlInput = oBlock.ControlInputs[psControlName];
			Activate(oControlInput);
		}


		public void Activate(ControlInput poControlInput)
		{
			// The OR join lets a control input be activated by several states, and it is driven
			// when any of them is.
			poControlInput.JoinOR(oOutput);
		}


		public void Join(string psOutputBlockName, string psOutputName, string psInputBlockName, string psInputName)
		{
			Block oInputBlock = bkParentBlock.Blocks[psInputBlockName];
			Block oOutputBlock = bkParentBlock.Blocks[psOutputBlockName];
			Input oJoinInput = oInputBlock.Inputs[psInputName];
			Output oJoinOutput = oOutputBlock.Outputs[psOutputName];
			Join(oJoinOutput, oJoinInput);
		}


		public void Join(Output poOutput, Input poInput)
		{
			// JoinWithSelect yields the control input that selects this output for the input, and
			// the state then drives it.
			ControlInput oControlInput = poInput.JoinWithSelect(poOutput);
			Activate(oControlInput);
		}


		public string FullName
		{
			// For example, a parent shown as "top.ctrl" and a state "IDLE" give "top_ctrl_IDLE".
			get { return ToString().Replace('.', '_'); }
		}


		public void GenerateStructure(Component poParentComponent)
		{
			string sNodeName = "STATE_" + Name;
			NodeVector nvState = poParentComponent.CreateNodeVector(sNodeName, 1);
			// Input and output share one 1-bit node, so whatever drives the state input appears on
			// its output.
			oInput.LinkNodeVector(nvState);
			oOutput.LinkNodeVector(nvState);
		}
	} // class ControlState
} // namespace RapidHDL.Fabric
