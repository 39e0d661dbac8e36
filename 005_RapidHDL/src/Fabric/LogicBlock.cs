using System;
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    /// <summary>
    /// Builds ALU components from a text expression. Each net name becomes an input sized by its
    /// widest use, and the result drives the single output OUT.
    /// </summary>
    public class LogicBlock : Block
    {
        // expression parsing variables
        private Dictionary<String, Int32> dicInputWidths = new Dictionary<string, int>();
        private Int32 iWidth;
        private LogicBlockExpression oExpression;

        public LogicBlock(String psName, String psExpression) :
            base(psName, "LOGIC")
        {
            oExpression = new LogicBlockExpression();
            if (!oExpression.ParseExpression(psExpression))
                throw new Exception("Logic block expression " + psExpression + " has a syntax error.");

            // determine required widths of logic block inputs from expression
            CheckExpressionForInput(oExpression);

            // GetOutputWidth looks inputs up by name in dicInputs, so the inputs are created
            // before it runs.
            foreach (String s in dicInputWidths.Keys)
            {
                CreateInput(s, dicInputWidths[s]);
            }


            // determine width of output of logic block from expression
            CreateOutput("OUT", GetOutputWidth(oExpression));
        }

        #region BLOCK WIDTH CHECKING
        /// <summary>
        /// A name used more than once keeps its largest width: A&lt;4&gt; and A&lt;8&gt; in one
        /// expression give an 8-bit input A. Tree nodes have an empty InputName and recurse into
        /// both branches.
        /// </summary>
        private void CheckExpressionForInput(LogicBlockExpression poExpression)
        {
            if (poExpression.InputName != "") // must be net expression, or merge
            {
                // if already added width, increase to new width if it is bigger
                if (dicInputWidths.ContainsKey(poExpression.InputName))
                {
                    if (dicInputWidths[poExpression.InputName] < poExpression.InputWidth)
                        dicInputWidths[poExpression.InputName] = poExpression.InputWidth;
                }
                else // otherwise just add the input
                {
                    dicInputWidths.Add(poExpression.InputName, poExpression.InputWidth);
                }
            }
            else
            {
                CheckExpressionForInput(poExpression.exExpressionA);
                CheckExpressionForInput(poExpression.exExpressionB);
            }
        }
        private Int32 GetMapExpressionWidth(LogicBlockExpression poExpression)
        {
            Input inn = dicInputs[poExpression.InputName];

            //if no bit substring, return width of input "a" 
            Int32 c = 0;
            // StartBit 0 is read as the whole input, so a range starting at bit 0, such as [0:3],
            // also returns the full input width. Range width counts both ends in either order:
            // [7:4] and [4:7] both give 4.
            if (poExpression.StartBit != 0) // we only start bits at position 1 down, since position is the first bit, corrosponding to statebit 0
            {
                // if bit substring, return its size (only one net is returned since there should be no operator)
                c = poExpression.StartBit - poExpression.EndBit;
                if (c < 0)
                    c *= -1;
                c++; // return count and not index
                return c;
            }
            else
                return inn.Width;
        }

        /// <summary>
        /// Computes the output width the way GenerateExpression builds it, but without creating
        /// components, so the two must stay in step.
        /// </summary>
        private Int32 GetOutputWidth(LogicBlockExpression poExpression)
        {

            // if input is in net form...
            if (poExpression.exExpressionA == null)
            {
                return GetMapExpressionWidth(poExpression);
            }
            else // if is in tree form...
            {
                // ok, we have two inputs and an operator... get net vectors between them
                Int32 iWidthA = GetOutputWidth(poExpression.exExpressionA);
                Int32 iWidthB = GetOutputWidth(poExpression.exExpressionB);
                String sOp = poExpression.sOperator;
                Int32 iShift = 0;

                // get shift if there is one, get amount to shift if there is one
                if (sOp.Length > 1)
                {
                    // The amount is the text between the two shift characters and the last
                    // character. An operator with no amount, such as "<<L", becomes "<<1L", so the
                    // shift defaults to one.
                    // ALUTypeFromString receives the operator without its amount, such as "<<l".
                    if (sOp.Substring(0, 2) == "<<" || sOp.Substring(0, 2) == ">>")
                    {
                        if (sOp.Length == 2)
                            sOp += "l";
                        if (sOp.Length == 3)
                            sOp = sOp.Insert(2, "1");

                        String s = sOp.Substring(2, sOp.Length - 3);
                        if (!Conversion.IsNumeric(s))
                            throw new Exception("Shift expression is not numeric... " + poExpression.sExpression);

                        iShift = Conversion.StringToInt(s);
                        sOp = sOp.Remove(2, s.Length);
                    }
                }

                // add adapter block for operator...
                ALUType tAluType = ALUComponent.ALUTypeFromString(sOp);
                // For Merge the shift argument carries B's width instead of a shift amount.
                // Otherwise only A's width reaches SizeIO.
                if (tAluType == ALUType.Merge)
                {
                    iShift = iWidthB;
                }

                Int32 iInA, iOutA;
                ALUComponent.SizeIO(tAluType, iWidthA, iShift, out iInA, out iOutA);

                return iOutA;
            }
        }
        #endregion
        #region BLOCK GENERATION
        /// <summary>
        /// Net leaf: takes a bit subset when StartBit is nonzero, then adds an ALU only for a unary
        /// operator, which the parser marks with a leading U.
        /// </summary>
        private NodeVector MapExpressionInput(LogicBlockExpression poExpression)
        {
            Input inn = dicInputs[poExpression.InputName];
            NodeVector nv = inn.NodeVector;

            // map net to subset if it is subset of inputs...
            NodeVector nvMapped = null;
            if (poExpression.StartBit != 0)
            {
                nvMapped = nv.Subset(ParentComponent, poExpression.StartBit, poExpression.EndBit);
            }
            else
            {
                nvMapped = nv;
            }

            // check if unary operator should be added
            NodeVector nvAB = null;
            if (poExpression.sOperator != null && poExpression.sOperator != "")
            {
                if (poExpression.sOperator[0] != 'U')
                    throw new Exception("Operator of logic block is not for single input... " + poExpression.sExpression);

                // The name comes from the parent's current component count, e.g. alu3 when it
                // holds three components.
                String sName = "alu" + ParentComponent.Components.Count.ToString();
                ALUType tAluType = ALUComponent.ALUTypeFromString(poExpression.sOperator);
                ALUComponent comp = new ALUComponent(ParentComponent, sName, tAluType, nvMapped.Width);

                comp.I_A.Join(nvMapped);

                nvAB = ParentComponent.CreateNodeVector(sName + "_out", comp.O_A.Width);
                comp.O_A.Join(nvAB);
            }
            else
            {
                nvAB = nvMapped;
            }
            return nvAB;
        }
        /// <summary>
        /// A is generated before B, so ALUs from the left branch are created first.
        /// </summary>
        private NodeVector GenerateExpression(LogicBlockExpression poExpression)
        {

            // if input is in net form...
            if (poExpression.exExpressionA == null)
            {
                return MapExpressionInput(poExpression);
            }
            else // if is in tree form...
            {

                // ok, we have two inputs and an operator... get net vectors between them
                NodeVector nvA = GenerateExpression(poExpression.exExpressionA);
                NodeVector nvB = GenerateExpression(poExpression.exExpressionB);
                String sOp = poExpression.sOperator;
                Int32 iShift = 0;

                // get shift if there is one, get amount to shift if there is one
                if (sOp.Length > 1)
                {
                    if (sOp.Substring(0, 2) == "<<" || sOp.Substring(0, 2) == ">>")
                    {
                        if (sOp.Length == 2)
                            sOp += "l";
                        if (sOp.Length == 3)
                            sOp = sOp.Insert(2, "1");

                        String s = sOp.Substring(2, sOp.Length - 3);
                        if (!Conversion.IsNumeric(s))
                            throw new Exception("Shift expression is not numeric... " + poExpression.sExpression);

                        iShift = Conversion.StringToInt(s);
                        sOp = sOp.Remove(2, s.Length);
                    }
                }

                // add adapter block for operator...
                ALUType tAluType = ALUComponent.ALUTypeFromString(sOp);
                String sName = "alu" + ParentComponent.Components.Count.ToString();
                // Unknown operators are rejected only here. The width pass in the constructor has
                // no such check.
                if (tAluType == ALUType.Error)
                {
                    throw new Exception("ALU Type for operator " + poExpression.sOperator + " is not recognized.");
                }
                if (tAluType == ALUType.Merge)
                {
                    iShift = nvB.Width;
                }


                ALUComponent comp = new ALUComponent(ParentComponent, sName, tAluType, nvA.Width, iShift);

                comp.I_A.Join(nvA);
                // ALU types without a second input leave I_B null, and nvB is then not connected.
                if (comp.I_B != null) comp.I_B.Join(nvB);

                NodeVector nvAB = ParentComponent.CreateNodeVector(sName + "_out", comp.O_A.Width);
                comp.O_A.Join(nvAB);
                return nvAB;
            }
        }
        /// <summary>
        /// Input vectors are linked before GenerateExpression because MapExpressionInput reads each
        /// input's NodeVector.
        /// </summary>
        internal override void GenerateStructure()
        {

            // create and connect each input of the logic block

            NodeVector nvIn;
            foreach (String s in dicInputWidths.Keys)
            {
                nvIn = ParentComponent.CreateNodeVector(Name + "_" + s + "_I", dicInputWidths[s]);
                Inputs[s].LinkNodeVector(nvIn);
            }

            NodeVector nvOut = GenerateExpression(oExpression);
            Outputs["OUT"].LinkNodeVector(nvOut);

        }
        #endregion
    }

    /// <summary>
    /// describes a single node of an alu/connectivity expression tree
    /// </summary>
    class LogicBlockExpression
    {
        // expression components
        public String sExpression = "";
        public String sInputA = "";
        public String sInputB = "";
        public String sOperator = "";

        public LogicBlockExpression exExpressionA = null;
        public LogicBlockExpression exExpressionB = null;

        // parsed information from net-expression
        public Int32 InputWidth = 0;
        public Boolean UnaryOperator = false;
        public String InputName = "";
        public Int32 StartBit = -1;
        public Int32 EndBit = -1;

        #region CREATE
        /// <summary>
        /// Creates new blockexpression objects until the string is reduced to net-terms... with at most one unary operator, returns false on error
        /// </summary>
        /// <param name="psExpression"></param>
        /// <returns></returns>
        public Boolean ParseExpression(String psExpression)
        {
            // Because of the upper-casing, input names are stored in upper case.
            sExpression = psExpression.Trim().ToUpper(); // remove extra whitespace, and convert lower case to higher case for consistancey

            // ok; there are three teminology terms. net, input(s), Connectivity/logic expression
            // net is an input term with the form inputname, or inputname<width>, or inputname[bit], or inputname[bithightolow:bitlowtohigh]
            // input is a connectivity/boolean/etc.. logic expression constructed as ((net1 operator net2) operator ((net3)))... with brackets fully surrounding each input part.
            // ((interconnect) operator ((interconnect)))
            // where operator is one of the predefined allowed operators, and interconnect is a input of expression converted to just nested something else

            // kill outermost brackets
            Int32 iExpression = FindInputLenA(sExpression);
            // Repeatedly strips brackets that enclose the whole expression: "((A & B))" becomes "A
            // & B".
            while (iExpression == sExpression.Length && sExpression[0] == '(')
            {
                // kill last and final pair
                sExpression = sExpression.Substring(1, sExpression.Length - 2).Trim();
                iExpression = FindInputLenA(sExpression);
            }
            if (iExpression < 0)
                return false; // brackets don't mach up properly... 
            sInputA = sExpression.Substring(0, iExpression);
            // One term covering the whole string is a net. Otherwise, for "A & B", the first term
            // is "A", the last term is "B" (length 2 with its leading space), and the operator is
            // the trimmed text between them.
            if (sInputA.Length == sExpression.Length)
            {
                // if there is no white space, we are one into a net input expression
                Boolean blOperator = false;
                // A leading !, & or | on a net is a unary operator stored as "U!", "U&" or "U|".
                switch (sInputA[0])
                {
                    case '!': blOperator = true; break;
                    case '&': blOperator = true; break;
                    case '|': blOperator = true; break;
                    default: blOperator = false; break;
                }
                if (blOperator == true)
                {
                    sOperator = 'U' + sInputA[0].ToString();
                    sInputA = sInputA.Substring(1, sInputA.Length - 1);
                    UnaryOperator = true;
                }

                // if anything in square brackets, get out the stuff in the brackets
                if (sInputA.Contains("["))
                {
                    // Bit ranges are parsed before the width, so a net must be written
                    // name<width>[range]. "A[3]<8>" fails because it does not end in ']'.
                    if (sInputA[sInputA.Length - 1] != ']')
                        return false;
                    Int32 ii = sInputA.IndexOf('[');
                    String s = sInputA.Substring(ii + 1, sInputA.Length - ii - 2);
                    if (s.Contains(":"))
                    {
                        Int32 iii = s.IndexOf(':');
                        String s1 = s.Substring(0, iii);
                        String s2 = s.Substring(iii + 1, s.Length - iii - 1);
                        if (!Conversion.IsNumeric(s1))
                            return false;
                        if (!Conversion.IsNumeric(s2))
                            return false;

                        StartBit = Conversion.StringToInt(s1);
                        EndBit = Conversion.StringToInt(s2);
                    }
                    else
                    {
                        if (!Conversion.IsNumeric(s))
                            return false;

                        // A single bit such as [3] sets both StartBit and EndBit to 3.
                        StartBit = Conversion.StringToInt(s);
                        EndBit = Conversion.StringToInt(s);
                    }
                    sInputA = sInputA.Substring(0, ii);
                }
                else
                {
                    // otherwise, set substring startbit 0 endbit ...from this resulting inputs width
                    StartBit = 0;
                    EndBit = InputWidth - 1;
                }

                // if anything in <angled brackets> get out the stuff in the brackets
                if (sInputA.Contains("<"))
                {
                    if (sInputA[sInputA.Length - 1] != '>')
                        return false;
                    Int32 ii = sInputA.IndexOf('<');
                    String s = sInputA.Substring(ii + 1, sInputA.Length - ii - 2);
                    if (!Conversion.IsNumeric(s))
                        return false;

                    InputWidth = Conversion.StringToInt(s);
                    InputName = sInputA.Substring(0, ii);
                }
                else
                {
                    InputName = sInputA;
                    // Without <width> a net is 1 bit wide.
                    InputWidth = 1;
                }
                return true;
            }
            else
            {
                Int32 iOp = FindInputLenB(sExpression);
                if (iOp < 0)
                    return false;

                if (sExpression.Length < iOp + iExpression + 1)
                    return false; // must be no space for first space and an operator

                sInputB = sExpression.Substring(sExpression.Length - iOp, iOp).Trim();
                sOperator = sExpression.Substring(iExpression, sExpression.Length - iExpression - iOp);
                sOperator = sOperator.Trim();

                // The operator must be a single token.
                if (sOperator.Contains(" "))
                    return false;
                if (sOperator.Length == 0)
                    return false;

                // Any failing sub-expression fails the whole parse.
                exExpressionA = new LogicBlockExpression();
                if (!exExpressionA.ParseExpression(sInputA))
                    return false;

                exExpressionB = new LogicBlockExpression();
                if (!exExpressionB.ParseExpression(sInputB))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Returns the length of the first term: the index of the first space outside brackets, at
        /// or after position 1, or -1 when brackets are unbalanced there. Both finders scan the
        /// field sExpression, not their argument.
        /// </summary>
        private Int32 FindInputLenA(String psExpression)
        {
            // count any open and close brackets, and find index at end of string or at operator not inside brackets
            Int32 ii = 0; // number of open brackets ( means +1, and closed ) means -1
            Int32 i = 0;
            while (i < sExpression.Length && (!(ii <= 0 && i >= 1) || (sExpression[i] != ' ')))
            {
                if (sExpression[i] == '(') ii++;
                if (sExpression[i] == ')') ii--;
                i++;
            }
            if (ii == 0)
                return i;
            return -1; // unmatched brackets on close is error
        }

        /// <summary>
        /// Returns the length of the last term, counted from the last space outside brackets and
        /// including that space, or -1 when brackets are unbalanced.
        /// </summary>
        private Int32 FindInputLenB(String psExpression)
        {
            // search first char to last char of input, looking for space not between (brackets)
            Int32 ii = 0; // number of open brackets ( means +1, and closed ) means -1
            Int32 i = psExpression.Length - 1;
            while (i > 0 && (!(ii <= 0 && i != psExpression.Length) || (sExpression[i] != ' ')))
            {
                if (sExpression[i] == ')') ii++;
                if (sExpression[i] == '(') ii--;
                i--;
            }
            if (ii == 0)
                return sExpression.Length - i;
            return -1; // unmatched brackets on close is error
        }
        #endregion
    }
}
