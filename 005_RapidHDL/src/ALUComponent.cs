/*
 * Builds the gate-level netlist of one arithmetic/logic unit whose operation is fixed when it is
 * constructed. The operation selects one of four generators: adder, comparator, shifter, or
 * bitwise and reduction logic. The constructors record the width and type, then InitNodeVectors
 * turns the type into flags and sizes the ports. I_B exists only for two-operand types, and O_A is
 * one bit for compares, width+1 for adder-based types and width+param for Merge. GenerateStructure
 * later reads those flags to wire sub-components onto the ports already created. The static SizeIO
 * and ALUTypeFromString let callers map an operator string to a type and predict port widths
 * without building the component.
 */
using System;

namespace RapidHDL
{
	/// <summary>
	/// ALU component
	/// </summary>
	public class ALUComponent : Component
	{
		/// <summary>
		/// Input -> A vector
		/// </summary>
		public NodeVector I_A; 
		/// <summary>
		/// Input -> B vector
		/// </summary>
		public NodeVector I_B; 
        /// <summary>
        /// Input -> subtraction signal (1) or addition signal (0)
        /// </summary>
        public NodeVector I_Subtract;
		/// <summary>
		/// Output -> A vector
		/// </summary>
		public NodeVector O_A; 

		/// <summary>
		/// The operation chosen at construction; every later decision reads this or the flags
		/// derived from it.
		/// </summary>
		private ALUType eType;

		/// <summary>
		/// Bit width of I_A, and of I_B for every two-operand type except Merge.
		/// </summary>
		private int iWidth = 0;
		/// <summary>
		/// Extra parameter: the shift distance for shift types (0 becomes 1) and the width of I_B
		/// for Merge.
		/// </summary>
		private int iParamA = 0;
		private int iParamB = 0;
		/// <summary>
		/// Flags set once by InitNodeVectors from eType; each listed type sets exactly one of the
		/// four bTypeX group flags, which picks the generator GenerateStructure runs.
		/// </summary>
		private bool bShiftLeft = false;
		private bool bTypeAdd = false;
		private bool bTypeShift = false;
		private bool bTypeLogic = false;
		private bool bTypeCompare = false;
		/// <summary>
		/// bSingleInput suppresses I_B, and bBitOutput shrinks O_A to one bit.
		/// </summary>
		private bool bSingleInput = false;
		private bool bBitOutput = false;
		private bool bTypeReForm = false;
		
		/// <summary>
		/// Constructor for ALU with only one parameter (2 input operators and shift by 1)
		/// </summary>
		/// <param name="poParentComponent"></param>
		/// <param name="psName"></param>
		/// <param name="peType"></param>
		/// <param name="piInputWidth"></param>
		public ALUComponent(Component poParentComponent, string psName, ALUType peType, int piInputWidth) :
		base(poParentComponent, psName)
		{
			iWidth = piInputWidth;
			eType = peType;
			// Zero here makes shift types fall back to a shift distance of one in InitNodeVectors.
			iParamA = 0;
			InitNodeVectors();
		}
		/// <summary>
		/// Constructor for ALU with an extra parameter for determining shift amount
		/// </summary>
		/// <param name="poParentComponent"></param>
		/// <param name="psName"></param>
		/// <param name="peType"></param>
		/// <param name="piInputWidth"></param>
		/// <param name="piParamA"></param>
		public ALUComponent(Component poParentComponent, string psName, ALUType peType, int piInputWidth, int piParamA) :
		base(poParentComponent, psName)
		{
			iWidth = piInputWidth;
			eType = peType;
			iParamA = piParamA;
			InitNodeVectors();
		}

		private void InitNodeVectors()
		{
			// A type absent from this switch leaves every flag false, so it gets a width-wide B
			// and output, but GenerateStructure wires nothing.
			switch (eType)
			{
				case ALUType.Add:	bTypeAdd = true; break;
				case ALUType.Inv:	bTypeLogic = true; bSingleInput = true; break;
				case ALUType.TwoComplement:	bTypeAdd = true; bSingleInput = true; break;
				case ALUType.AndMask:	bTypeLogic = true; break;
				case ALUType.OrMask:	bTypeLogic = true; break;
				case ALUType.XorMask:	bTypeLogic = true; break;
				case ALUType.CompareGreater:	bTypeCompare = true; bBitOutput = true; break;
				case ALUType.CompareEqual:		bTypeCompare = true; bBitOutput = true; break;
				case ALUType.Subtract:	bTypeAdd = true; break;
                case ALUType.AddSub: bTypeAdd = true; break;
				case ALUType.ShiftRightArith:	bTypeShift = true; bSingleInput = true; break;
				case ALUType.ShiftLeftArith:	bTypeShift = true; bSingleInput = true; bShiftLeft = true; break;
				case ALUType.ShiftRightLogical:	bTypeShift = true; bSingleInput = true; break;
				case ALUType.ShiftLeftLogical:	bTypeShift = true; bSingleInput = true; bShiftLeft = true; break;
				case ALUType.ShiftRightRotate:	bTypeShift = true; bSingleInput = true; break;
				case ALUType.ShiftLeftRotate:	bTypeShift = true; bSingleInput = true; bShiftLeft = true; break;	
				case ALUType.Inc:	bTypeAdd = true; bSingleInput = true; break;
				case ALUType.Dec:	bTypeAdd = true; bSingleInput = true; break;	
				case ALUType.OrReduction:	bSingleInput = true; bTypeLogic = true; break;
				case ALUType.AndReduction:	bSingleInput = true; bTypeLogic = true; break;
				case ALUType.Merge:	bTypeLogic = true; break;
			}

			if (bTypeShift)
			{
				// Example: a width-8 shifter built with param 0 shifts by 1, param 8 is accepted,
				// and param 9 throws.
				if (iParamA <= 0) iParamA = 1;
				else
				if (iParamA > iWidth) throw new Exception("ALU shift width is greater than input width");	
			}

			I_A = CreateNodeVector("A_I", iWidth);
			if (!bSingleInput)
			{
                // Merge takes a B of iParamA bits, which lands below A in the output.
                if (eType != ALUType.Merge)
                    I_B = CreateNodeVector("B_I", iWidth);
                else I_B = CreateNodeVector("B_I", iParamA);
			}
			else
				I_B = null;

			if (bBitOutput) O_A = CreateNodeVector("A_O", 1);
			else
			{
				// The extra top bit holds the adder's carry, or the inverted carry (borrow) for
				// subtract-like types.
				if (bTypeAdd) O_A = CreateNodeVector("A_O", iWidth + 1);
                else
                    if (eType == ALUType.Merge) O_A = CreateNodeVector("A_O", iWidth + iParamA);
                    else
                        O_A = CreateNodeVector("A_O", iWidth);
			}

            // Only AddSub gets a run-time select line; the other adder types fix add or subtract
            // at construction.
            if (eType == ALUType.AddSub)
            {
                I_Subtract = CreateNodeVector("SUB_I", 1);
            }
            else
            {
                I_Subtract = null;
            }
		}

		/// <summary>
		/// Structure generator function
		/// </summary>
		public override void GenerateStructure()
		{
			//Addition, used by multiple functions
			if (bTypeAdd)
			{
				GenerateAdder();
			}

			if (bTypeCompare)
			{
				GenerateCompare();
			}

			if (bTypeShift)
			{
				GenerateShift();
			}

			if (bTypeLogic)
			{
				GenerateLogic();
			}
		}

		private void GenerateAdder()
		{
			// Adder with both operands iWidth wide; bit iWidth of its output is the carry out, as
			// the subset connections below use it.
			Adder oAdder = new Adder(this, "adder", iWidth, iWidth, true);
			// The low iWidth sum bits go straight to O_A for every adder type; only the top bit is
			// handled per type.
			O_A.ConnectSubset(0, (iWidth - 1), oAdder.OutputNodes, 0, (iWidth - 1));
            if (eType == ALUType.TwoComplement)
            {
                // Two's complement is computed as ~A + 0 + carry-in 1; for example, 4-bit A=0011
                // gives 1100+1=1101.
                oAdder.InputNodesA.Join(!I_A);
                oAdder.InputNodesB.Join(0);
            }
            else
            {
                oAdder.InputNodesA.Join(I_A);
            }
			
            
            
            //tie down the carry for the output if necessary
			if (eType == ALUType.Subtract || eType == ALUType.Dec || eType == ALUType.AddSub || eType == ALUType.TwoComplement)
			{
                // Carry-in equals I_Subtract, so the mux's ~B plus one forms -B. The top output
                // bit is carry XOR subtract, giving the raw carry when adding and its inverse (a
                // borrow) when subtracting.
                if (eType == ALUType.AddSub)
                {
                    Xor oCarry = new Xor(this, "carry_out");
                    oCarry.InputNodes.ConnectSubset(0, 0, oAdder.OutputNodes, iWidth, iWidth);
                    oCarry.InputNodes.ConnectSubset(1, 1, I_Subtract, 0, 0);
                    O_A.ConnectSubset(iWidth, iWidth, oCarry.OutputNodes, 0, 0);
                    oAdder.Carry.Join(I_Subtract);
                }
                else
                {
                    // Fixed subtract-like types always inject carry 1 and invert the carry out, so
                    // the top bit reads as a borrow. For example, 4-bit 2-3 is 0010+1100+1=0_1111,
                    // and the top bit becomes 1.
                    O_A.Subset(this, iWidth, iWidth).Join(!oAdder.OutputNodes.Subset(this, iWidth, iWidth));
				    oAdder.Carry.Join(1);
                }
			}
			else
			{
				// Add and Inc use carry-in 0 and pass the carry out unchanged as the top bit.
				oAdder.Carry.Join(0);
				O_A.Subset(this, iWidth, iWidth).Join(oAdder.OutputNodes.Subset(this, iWidth, iWidth));
			}

            
			
            if (eType == ALUType.Add)
			{
				oAdder.InputNodesB.Join(I_B);
			}
			if (eType == ALUType.Subtract)
			{
				oAdder.InputNodesB.Join(!I_B);
			}
			// Dec adds the inverted constant 1 plus carry-in 1, which is A + (-1); for example,
			// 0101+1110+1 gives low bits 0100. Inc adds 1 with carry-in 0.
			if (eType == ALUType.Dec || eType == ALUType.Inc)
			{
				Constant oConstant = new Constant(this, "const_one", iWidth, 1);
				if (eType == ALUType.Dec) oAdder.InputNodesB.Join(!oConstant.OutputNodes);
				else oAdder.InputNodesB.Join(oConstant.OutputNodes);
			}

            if (eType == ALUType.AddSub)
            {
                // A two-way mux over B and ~B, driven by I_Subtract, feeds adder input B, so one
                // datapath serves both operations.
                Mux oMux = new Mux(this, "add_sub_mux", iWidth, 2);
                oMux.InputNodes[0].Join(I_B);
                oMux.InputNodes[1].Join(!I_B);
                oMux.SelectNodes.Join(I_Subtract);
                oAdder.InputNodesB.Join(oMux.OutputNodes);
            }

		}

		/// <summary>
		/// Wires a comparator between the full-width A and B and drives the one-bit O_A from it;
		/// only the two compare types reach here.
		/// </summary>
		private void GenerateCompare()
		{
			if (eType == ALUType.CompareGreater)
			{
				CompareGreaterEqual oCompare = new CompareGreaterEqual(this, "compare_greater", iWidth, iWidth);
				oCompare.InputNodesA.Join(I_A);
				oCompare.InputNodesB.Join(I_B);
				oCompare.Output.Join(O_A);
			}
			if (eType == ALUType.CompareEqual)
			{
				CompareEqual oCompare = new CompareEqual(this, "compare_equal", iWidth, iWidth);
				oCompare.InputNodesA.Join(I_A);
				oCompare.InputNodesB.Join(I_B);
				oCompare.Output.Join(O_A);
			}
		}

		/// <summary>
		/// Handles bitwise masks, inversion, reductions and Merge; at most one branch matches
		/// eType.
		/// </summary>
		private void GenerateLogic()
		{
			int i;

			// Mask types build one two-input gate per bit, pairing A[i] with B[i] into O_A[i].
			if (eType == ALUType.AndMask)
			{
				for (i = 0; i < iWidth; i++)
				{
					AndGate oGate = new AndGate(this, "and_" + i.ToString(), 2);
					oGate.InputNodes.ConnectSubset(0, 0, I_A, i, i);
					oGate.InputNodes.ConnectSubset(1, 1, I_B, i, i);
					oGate.OutputNodes.ConnectSubset(O_A, i, i);
				}
			}
			if (eType == ALUType.OrMask)
			{
				for (i = 0; i < iWidth; i++)
				{
					OrGate oGate = new OrGate(this, "or_" + i.ToString(), 2);
					oGate.InputNodes.ConnectSubset(0, 0, I_A, i, i);
					oGate.InputNodes.ConnectSubset(1, 1, I_B, i, i);
					oGate.OutputNodes.ConnectSubset(O_A, i, i);
				}
			}
			if (eType == ALUType.XorMask)
			{
				for (i = 0; i < iWidth; i++)
				{
					Xor oGate = new Xor(this, "or_" + i.ToString());
					oGate.InputNodes.ConnectSubset(0, 0, I_A, i, i);
					oGate.InputNodes.ConnectSubset(1, 1, I_B, i, i);
					oGate.OutputNodes.ConnectSubset(O_A, i, i);
				}
			}
			// Inversion creates no gates here; the output joins the complemented input vector.
			if (eType == ALUType.Inv)
			{
				O_A.Join(!I_A);
			}

			// Reductions collapse all of I_A into the single output bit through the Operators
			// helpers.
			if (eType == ALUType.OrReduction)
			{
                O_A.Join(Operators.OR(this, I_A));
			}
			if (eType == ALUType.AndReduction)
			{
				O_A.Join(Operators.AND(this, I_A));
			}
            if (eType == ALUType.Merge)
            {
                // A occupies the top I_A.Width bits; with iWidth 4 and param 3, O_A[3..6] takes A.
                O_A[O_A.Width - I_A.Width, O_A.Width - 1].Join(I_A);
                // B fills the low bits, which are O_A[0..2] in that example.
                O_A[0, O_A.Width - I_A.Width - 1].Join(I_B);
            }
			
		}

		/// <summary>
		/// Pure wiring: each output bit connects to one input bit chosen by distance iParamA, or to
		/// a constant zero, so no logic gates are created.
		/// </summary>
		private void GenerateShift()
		{
			int iSource;
			NodeVector oZero = null;

			// Only logical shifts need the zero source; arithmetic and rotate shifts always find
			// an input bit.
			if (eType == ALUType.ShiftLeftLogical || eType == ALUType.ShiftRightLogical)
			{
				oZero = CreateNodeVector("zero_bit",1);
				Constant oConstant = new Constant(this, "zero", 1, 0);
				oZero.Join(oConstant.OutputNodes);
			}
			
			for (int i = 0; i < iWidth; i++)
			{
				if (bShiftLeft)
				{
					// Left shift with width 8 and shift 2: output bit 0 wants source -2, which
					// becomes bit 0 for arithmetic, bit 6 for rotate and zero for logical.
					iSource = i - iParamA;
					if (iSource < 0)
					{
						if (eType == ALUType.ShiftLeftArith)
						{
							iSource = 0;
						}
						if (eType == ALUType.ShiftLeftRotate)
						{
							iSource = iSource + iWidth;
						}
						if (eType == ALUType.ShiftLeftLogical)
						{
							iSource = -1;
						}
					}
				}
				else
				{
					// Right shift with width 8 and shift 2: output bit 7 wants source 9, which
					// becomes bit 7 (the top bit) for arithmetic, bit 1 for rotate and zero for
					// logical.
					iSource = i + iParamA;
					if (iSource >= iWidth)
					{
						if (eType == ALUType.ShiftRightArith)
						{
							iSource = iWidth - 1;
						}
						if (eType == ALUType.ShiftRightRotate)
						{
							iSource = iSource - iWidth;
						}
						if (eType == ALUType.ShiftRightLogical)
						{
							iSource = -1;
						}
					}
				}

				// -1 marks the logical-shift fill and selects the zero bit.
				if (iSource == -1)
				{
					O_A.ConnectSubset(i, i, oZero, 0, 0);
				}
				else
				{
					O_A.ConnectSubset(i, i, I_A, iSource, iSource);
				}
			}
		}

		/// <summary>
        /// Determines the proper input/output bus sizes given an operator type, width and special parameter
		/// </summary>
		/// <param name="peALUType"></param>
		/// <param name="piWidth"></param>
		/// <param name="piParamA"></param>
		/// <param name="piWidthIn1"></param>
		/// <param name="piWidthOut"></param>
		public static void SizeIO(ALUType peALUType,
		int piWidth, int piParamA, 
		out int piWidthIn1, out int piWidthOut)
		{
			// Mirrors the port sizing in InitNodeVectors without building anything; only the first
			// input width and the output width are returned.
			int iIn1, iIn2, iOut;

			switch (peALUType)
			{
				case ALUType.Add:	 
					iIn1 = piWidth;
					iIn2 = iIn1;
					iOut = piWidth+1;
				break;

				case ALUType.Inv:	 
					iIn1 = piWidth;
					iIn2 = 0;
					iOut = piWidth;
				break;
                case ALUType.TwoComplement:
                    iIn1 = piWidth;
                    iIn2 = 0;
                    // InitNodeVectors gives TwoComplement an iWidth + 1 output because it is
                    // adder-based.
                    iOut = piWidth+1;
                break;

				case ALUType.AndMask:	 
					iIn1 = piWidth;
					iIn2 = iIn1;
					iOut = piWidth;
				break;

				case ALUType.OrMask:	 
					iIn1 = piWidth;
					iIn2 = iIn1;
                    iOut = piWidth;
				break;

				case ALUType.XorMask:	 
					iIn1 = piWidth;
					iIn2 = iIn1;
					iOut = piWidth;
				break;

				case ALUType.CompareGreater:	
					iIn1 = piWidth;
					iIn2 = iIn1;
					iOut = 1;
				break;

				case ALUType.CompareEqual:	
					iIn1 = piWidth;
					iIn2 = iIn1;
					iOut = 1;
				break;

				case ALUType.Subtract:	 
					iIn1 = piWidth;
					iIn2 = iIn1;
					iOut = piWidth+1;
				break;

                case ALUType.AddSub:
                    iIn1 = piWidth;
                    iIn2 = iIn1;
                    iOut = piWidth+1;
                break;

				case ALUType.ShiftRightArith:	 
					iIn1 = piWidth;
					iIn2 = 0;
                    iOut = piWidth;
				break;

				case ALUType.ShiftLeftArith:	 
					iIn1 = piWidth;
					iIn2 = 0;
                    iOut = piWidth;
				break;

				case ALUType.ShiftRightLogical:	 
					iIn1 = piWidth;
					iIn2 = 0;
                    iOut = piWidth;
				break;

				case ALUType.ShiftLeftLogical:	 
					iIn1 = piWidth;
					iIn2 = 0;
                    iOut = piWidth;
				break;

				case ALUType.ShiftRightRotate:	 
					iIn1 = piWidth;
					iIn2 = 0;
                    iOut = piWidth;
				break;

				case ALUType.ShiftLeftRotate:	 
					iIn1 = piWidth;
					iIn2 = 0;
                    iOut = piWidth;
				break;

				case ALUType.Inc:	 
					iIn1 = piWidth;
					iIn2 = 0;
					iOut = piWidth+1;
				break;

				case ALUType.Dec:	 
					iIn1 = piWidth;
					iIn2 = 0;
					iOut = piWidth+1;
				break;

				case ALUType.OrReduction:	 
					iIn1 = piWidth;
					iIn2 = 0;
					iOut = 1;
				break;

				case ALUType.AndReduction:	 
					iIn1 = piWidth;
					iIn2 = 0;
					iOut = 1;
				break;

				case ALUType.Merge:
                    iIn1 = piWidth;
                    iIn2 = piParamA;
                    iOut = iIn1 + iIn2;
				break;

				// Unrecognised types, including Error, report zero widths.
				default:
					iIn1 = 0;
					iIn2 = 0;
					iOut = 0;
				break;
			}

			piWidthIn1 = iIn1;
            piWidthOut = iOut;
		}

		/// <summary>
		/// Converts a string (operator) to an ALUComponent Type
		/// </summary>
		/// <param name="psOperation"></param>
		/// <returns></returns>
		public static ALUType ALUTypeFromString(string psOperation)
		{
			// Matching is case-insensitive, so ">>A" equals ">>a"; AddSub has no symbol here.
			switch (psOperation.ToLower())
			{
				case "+" : return ALUType.Add;
				case "!" : return ALUType.Inv;
                case "2!" : return ALUType.TwoComplement;
				case "&" : return ALUType.AndMask;
				case "|" : return ALUType.OrMask;
				case "x" : return ALUType.XorMask;
				case ">" : return ALUType.CompareGreater; 
				case "=" : return ALUType.CompareEqual;
				case "==" : return ALUType.CompareEqual;
				case "-" : return ALUType.Subtract;
				case ">>a" : return ALUType.ShiftRightArith;
				case "<<a" : return ALUType.ShiftLeftArith;
				case ">>l" : return ALUType.ShiftRightLogical;
				case "<<l" : return ALUType.ShiftLeftLogical;
				case ">>r" : return ALUType.ShiftRightRotate;
				case "<<r" : return ALUType.ShiftLeftRotate;
				case "u+" : return ALUType.Inc;
				case "u-" : return ALUType.Dec;
				case "u|" : return ALUType.OrReduction;
				case "u&" : return ALUType.AndReduction;
				case "<->" : return ALUType.Merge;
				// Unknown strings yield ALUType.Error rather than throwing.
				default : return ALUType.Error;

			}
		}

	}
}
