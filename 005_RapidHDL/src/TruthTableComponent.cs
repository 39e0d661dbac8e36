using System;
using System.Collections;
using System.Collections.Generic;


namespace RapidHDL
{
	/// <summary>
    /// This is the base class for components who's behavior can be defined as a table of inputs and corrosponding
    /// outputs.  This base class implements many methods commonly used by the derived classes.
    /// </summary>
    public class TruthTableComponent : Component
	{
        #region Fields (1) 

        private TruthTable oTruthTable;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// The constructor of the TruthTableComponent base class.  This is called by all derived classes.
        /// </summary>
        /// <param name="poParentComponent">
        ///This component is contained in the parent component referenced here.
        ///</param><param name="psName">
        ///This components name.</param>
		public TruthTableComponent(Component poParentComponent,string psName) : base(poParentComponent,psName)
		{
		}

        #endregion Constructors 

        #region Methods (4)

        // Protected Methods (3) 

        /// <summary>
        /// This method finds the truth table to use for the simulation.  If the truth table dosen't exist yet, it is
        /// created using the passed in parameters with the virtual GenerateTruthTable method defined by the
        /// TruthTableComponent class.  The truth table name is constructed from the passed in parameters and used to
        /// lookup existing truth tables.
        /// </summary>
        /// <param name="psTruthTableName">The base truth table name to use as part of the truth table building.</param>
        /// <param name="piInputWidth">The number of input bits.</param>
        /// <param name="piOutputWidth">The number of output bits.</param>
        protected void GetTruthTable(string psTruthTableName,int piInputWidth,int piOutputWidth)
        {
            // Tables are shared by name, width and output width, for example "Not_1_1", so every
            // instance with the same parameters reuses one definition.
            string sTruthTableName = psTruthTableName+"_"+piInputWidth.ToString()+"_"+piOutputWidth.ToString();
            oTruthTable = RapidHardware.Structure.TruthTableCoordinator.GetTruthTable(sTruthTableName);
            // GenerateTruthTable fills the newly created table through the TruthTable property, so
            // oTruthTable must be assigned before it is called.
            if (oTruthTable == null)
            {
                oTruthTable = new TruthTable(piInputWidth,piOutputWidth,sTruthTableName);
                GenerateTruthTable();
            }
        }

        protected virtual void GenerateTruthTable()
        {
        }

        /// <summary>
        /// This property returns the truth table that was found or created based on the parameters passed in and
        /// used by the GetTruthTable method.
        /// </summary>
        protected TruthTable TruthTable
        {
            get { return oTruthTable; }
        }

        /// <summary>
        /// The sink vectors in name order, as the truth table keys join them (a Hashtable's own
        /// order differs between runtimes).
        /// </summary>
        private ICollection SortedSinkNodeVectors
        {
            get { return new SortedList(SinkNodeVectors, StringComparer.Ordinal).Values; }
        }

        // Public Methods (1) 

        /// <summary>
        /// This method will write a "Case Table" to define the behaviour of the non-register logic component in
        /// Verilog.  This method works with any truth table component and is used by several of the derived classes.
        /// </summary>
        public void WriteVerilogLookupTable()
        {
            string sLine = "";
            string sDecodedLine = "";
            string sReg;

            ComponentVerilog.VerilogTraceLog("Starting To Write Lookup Table");
            foreach (NodeVector oNodeVector in SourceNodeVectors.Values)
            {
                if (oNodeVector.Width == 1)
                {
                    ComponentVerilog.WriteVerilogText("reg " + oNodeVector.Name + ";", 3);
                }
                else
                {
                    int iMSB = oNodeVector.Width - 1;
                    ComponentVerilog.WriteVerilogText("reg [" + iMSB.ToString() + ":0] " + oNodeVector.Name + ";", 3);

                }
            }

            ComponentVerilog.WriteVerilogSkip();

            sLine = "always @(";
            foreach (NodeVector oNodeVector in SinkNodeVectors.Values)
            {
                sLine = sLine + oNodeVector.Name + " or ";
            }

            // Removes the trailing " or "; a component with no sink vectors would make this Remove
            // call throw.
            sLine = sLine.Remove(sLine.Length - 4, 4) + ")";
            ComponentVerilog.WriteVerilogText(sLine);
            ComponentVerilog.WriteVerilogText("begin");
            // The concatenation order of sink vectors must match the bit order of the truth table
            // keys that CalculateOutput builds.
            sLine = "case ({";
            foreach (NodeVector oNodeVector in SortedSinkNodeVectors)
            {
                sLine = sLine + oNodeVector.Name + ",";
            }
            sLine = sLine.Remove(sLine.Length - 1, 1) + "})";
            ComponentVerilog.WriteVerilogText(sLine, 1);


            sReg = "{";
            foreach (NodeVector oNodeVector in SourceNodeVectors.Values)
            {
                sReg = sReg + oNodeVector.Name + ",";
            }
            sReg = sReg.Remove(sReg.Length - 1, 1) + "}";

            foreach (string sKey in oTruthTable.TruthTableDefinition.Keys)
            {
                // Each key's own length is its Verilog width, for example key "01" produces 2'b01.
                sLine = sKey.Length.ToString() + "'b" + sKey + " : ";
                sDecodedLine = (string)oTruthTable.TruthTableDefinition[sKey];
                sLine = sLine + sReg + " = " + sDecodedLine.Length.ToString() + "'b" + sDecodedLine + ";";
                ComponentVerilog.WriteVerilogText(sLine, 3);
            }
            // A default branch is written only when the table defines a default output; without
            // one, unlisted input codes assign nothing.
            if (oTruthTable.DefaultOutput != "")
            {
                sDecodedLine = oTruthTable.DefaultOutput;
                sLine = "default : " + sReg + " = " + sDecodedLine.Length.ToString() + "'b" + sDecodedLine + ";";
                ComponentVerilog.WriteVerilogText(sLine, 3);
            }


            ComponentVerilog.WriteVerilogText("endcase", 1);
            ComponentVerilog.WriteVerilogText("end");
        }

        #region ICombinationalLogic Members

        public override void CalculateOutput()
        {
            // Inputs are flattened to a bit string, looked up in the table, and the result is
            // split back across the source vectors.
            string sInput = "";
            foreach (NodeVector oNodeVector in SortedSinkNodeVectors)
                sInput += oNodeVector.NodeVectorAsString;
            string sOutput = oTruthTable.Decode(sInput);
            Conversion.AssignNodeVectorsFromString(SourceNodeVectors, sOutput);
        }
        #endregion

        #endregion Methods 
    }

    #region Logic Components

    /// <summary>
    /// This component implements a digital not gate.  All TruthTable like components define the GenerateTruthTable
    /// method that is used by the base class as the primary logic definition.  The Not component has one input and
    /// one output.  It takes the input and inverts it to the output.
    /// </summary>
    public class Not : TruthTableComponent
    {
        #region Fields (2) 

        // Public Fields (2) 

        public NodeVector InputNodes;
        public NodeVector OutputNodes;

        #endregion Fields 

        #region Constructors (1) 

        // Public Constructors (1) 

        /// <summary>
        /// The constructor of the Not component.  It defines Input and Output node vectors.  <br/>
        /// <b>Sink Node Vectors:</b> 'In' <br/>
        /// <b>Soruce Node Vectors:</b> 'Out' <br/>
        /// </summary>
        /// <param name="poParentComponent">
        ///This component is contained in the parent component referenced here.
        ///</param>
        /// <param name="psName">This components name.</param>
		public Not(Component poParentComponent,string psName) : base(poParentComponent,psName)
        {
			// The table name and widths must stay consistent with the one-bit In and Out vectors
			// created below.
			GetTruthTable("Not",1,1);
            InputNodes = CreateNodeVector("In", 1, NodeFlowType.Sink);
            OutputNodes = CreateNodeVector("Out",1,NodeFlowType.Source);
        }

        #endregion Constructors 

        #region Methods (2) 

        // Protected Methods (1) 

        /// <summary>
        /// This is the truth table definition for all digital inverter gates (Not Gate).
        /// </summary>
        protected override void GenerateTruthTable()
        {
            TruthTable.AddTableEntry("1", "0");
            TruthTable.AddTableEntry("0", "1");
        }

        // Public Methods (1) 

        /// <summary>
        /// This method overides the base classes method for transforming the structure into Verilog.  It transforms
        /// the components behavior into Verilog as a case table.
        /// </summary>
        /// <returns>The return value is true for successful completion and false otherise.</returns>
        public override bool TransformStructureToVerilog()
        {
            WriteVerilogLookupTable();
            return true;
        }

        #endregion Methods 

        #region ILogicComponentTest Members

        protected override Component TestBuildStructure(Component poTopComponent, string psTestName)
        {
            return new Not(poTopComponent, "testNot");
        }

        /// <summary>
        /// Returns the failing case as "input = expected", or an empty string when all pass; an
        /// undefined input must produce an undefined output.
        /// </summary>
        protected override string TestComponent(Clock poClock, Component poTestComponent, string psTestName)
        {
            string sReturn;
            Not oTestComponent = (Not)poTestComponent;
            sReturn = "0 = 1";
            oTestComponent.InputNodes[0].NodeState = NodeState.Low;
            poClock.DoClock(1);
            if (oTestComponent.OutputNodes[0].NodeState != NodeState.High) return sReturn;
            sReturn = "1 = 0";
            oTestComponent.InputNodes[0].NodeState = NodeState.High;
            poClock.DoClock(1);
            if (oTestComponent.OutputNodes[0].NodeState != NodeState.Low) return sReturn;
            sReturn = "x = x";
            oTestComponent.InputNodes[0].NodeState = NodeState.Undefined;
            poClock.DoClock(1);
            if (oTestComponent.OutputNodes[0].NodeState != NodeState.Undefined) return sReturn;
            return "";
        }
        #endregion

        #endregion Logic Components

    }
}
