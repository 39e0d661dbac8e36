/*
 * Defines a fabric block that wraps a single ALU operation of a chosen type and bit width. The
 * constructor calls CreateIO, which uses the operation type to decide which ports exist and how
 * wide they are: one or two data inputs, the output width, and an optional SUB control.
 * GenerateStructure later builds an ALUComponent and links each port to it. The bSingleInput field
 * is set by CreateIO and read again by GenerateStructure, so both must agree on whether IN2
 * exists.
 */
using System;

namespace RapidHDL.Fabric
{
	//
	//	ALU Block class
	//
	public class ALUBlock : Block
	{
		private ALUType		eType;
		private int			iWidth					=	0;
		/// <summary>
		/// Only matters for shift types, where CreateIO raises values of zero or below to 1 and
		/// rejects values larger than iWidth.
		/// </summary>
		private int			iShiftWidth				=	0;
		/// <summary>
		/// True for types with one operand (Inv, shifts, Inc, Dec); no IN2 port is created or
		/// linked for them.
		/// </summary>
		private	bool		bSingleInput			=	false;
		
		public	ALUBlock(string psName, ALUType	peType, int piWidth, int piShiftWidth): base(psName, "ALU")
		{
			eType = peType;
			iWidth = piWidth;
			iShiftWidth = piShiftWidth;

			CreateIO();

		}
        /// <summary>
        /// The shift width is fixed at 0 here, which CreateIO raises to 1 if the type is a shift.
        /// </summary>
        public ALUBlock(string psName, ALUType peType, int piWidth) : base(psName, "ALU")
        {
            eType = peType;
            iWidth = piWidth;
            iShiftWidth = 0;

            CreateIO();

        }

        private	void	CreateIO()
		{

			bool	bIncrementOutput	=	false;
			bool	bBitwiseOutput		=	false;
			bool	bCompareOutput		=	false;
			bool	bAddSubtractInput	=	false;
			bool	bShiftWidth			=	false;

			// A type not listed here leaves every flag false, giving two inputs and an output
			// exactly iWidth wide.
			switch (eType)
			{
				case ALUType.Add:
					bIncrementOutput	=	true;
					break;
				case ALUType.Inv:
					bBitwiseOutput	=	true;
					bSingleInput	=	true;
					break;
				case ALUType.TwoComplement:
					bIncrementOutput	=	true;
					break;
				case ALUType.AndMask:
					bBitwiseOutput	=	true;
					break;
				case ALUType.OrMask:
					bBitwiseOutput	=	true;
					break;
				case ALUType.XorMask:
					bBitwiseOutput	=	true;
					break;
				// Compare types give a single-bit result, whatever the input width.
				case ALUType.CompareGreater:
					bAddSubtractInput	=	true;
					bCompareOutput	=	true;
					break;
				case ALUType.CompareEqual:
					bAddSubtractInput	=	true;
					bCompareOutput	=	true;
					break;
				case ALUType.Subtract:
					bIncrementOutput	=	true;
					break;
				case ALUType.AddSub:
					bIncrementOutput	=	true;
					break;

				case ALUType.ShiftRightArith:
					bShiftWidth		=	true;
					bSingleInput		=	true;
					break;

				case ALUType.ShiftLeftArith:
					bShiftWidth		=	true;
					bSingleInput		=	true;
					break;

				case ALUType.ShiftRightLogical:
					bShiftWidth		=	true;
					bSingleInput		=	true;
					break;

				case ALUType.ShiftLeftLogical:
					bShiftWidth		=	true;
					bSingleInput		=	true;
					break;

				case ALUType.ShiftRightRotate:
					bShiftWidth		=	true;
					bSingleInput		=	true;
					break;

				case ALUType.ShiftLeftRotate:
					bShiftWidth		=	true;
					bSingleInput		=	true;
					break;

				case ALUType.Inc:
					bIncrementOutput	=	true;
					bSingleInput		=	true;
					break;

				case ALUType.Dec:
					bIncrementOutput	=	true;
					bSingleInput		=	true;
					break;

			}

			if (bShiftWidth)
			{
				// For example, a shift with piShiftWidth 0 gets 1, while a width of 10 on an 8-bit
				// block throws.
				if (iShiftWidth <= 0)
				{
					iShiftWidth	=	1;
				}
				else if (iShiftWidth	>	iWidth)
				{
					throw new Exception("ALU shift width is greater than input width");
				}
			}
			
			//
			//	Create the inputs and output to this block
			//

			CreateInput("IN1",	iWidth);		

			if (!bSingleInput)
			{
				CreateInput("IN2",	iWidth);		
			}

			// The compare test comes first, so a compare type gets a 1-bit OUT even if another
			// flag were set. Otherwise, with iWidth 8, increment-style types get a 9-bit OUT and
			// the rest get 8 bits.
			if (bCompareOutput)
			{
				CreateOutput("OUT",	1);		
			}
			else
			{
				if (bIncrementOutput)
				{
					CreateOutput("OUT",	iWidth + 1);		
				}
				else
				{
					CreateOutput("OUT",	iWidth);	
				}
			}

			//
			//	External toggle the subtract mode
			//
	        if (eType == ALUType.AddSub)
			{
				// Only AddSub gets this port, and GenerateStructure links it under the same
				// condition.
				CreateControlInput("SUB");
			}
			


		}
		
		//
		//	Connect and generate according to the block type
		//
		internal override void	GenerateStructure()
		{
			//
			//	Create ALU
			//

			ALUComponent	oALUComponent	=	new ALUComponent(ParentComponent, "alu_" + sName, eType, iWidth, iShiftWidth);


			//
			//	Connect up inputs and outputs
			//
			Inputs["IN1"].LinkNodeVector(oALUComponent.I_A);

			// This must mirror the IN2 check in CreateIO, because indexing a missing IN2 port
			// would fail.
			if (!bSingleInput)
			{
				Inputs["IN2"].LinkNodeVector(oALUComponent.I_B);
			}

			Outputs["OUT"].LinkNodeVector(oALUComponent.O_A);

			if (eType == ALUType.AddSub)
			{
				ControlInputs["SUB"].LinkNodeVector(oALUComponent.I_Subtract);
				
			}
			
			
		}

	
	
	}

}	//	end namespace RapidHDL.Fabric
