/*
 * Holds a named set of fabric blocks, control states and status outputs, and turns them into node
 * structure for its parent component. Each factory method builds a block and stores it by name in
 * one block dictionary. External and nested blocks also go into per-kind dictionaries that outer
 * code reads. GenerateStructure picks up only what has been defined before it runs: it generates
 * control states, creates vectors for forwarded status outputs, gathers child status outputs,
 * generates each block, links leftover control inputs and finally expands joins. Signal views
 * registered here are kept sorted for SignalDisplay.
 */
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    public class ContainerBlock : Block
    {
        /// <summary>
        /// Every block created here, keyed by its name. Dictionary.Add throws on a duplicate key,
        /// so block names must be unique within one container, whatever the block's kind.
        /// </summary>
        Dictionary<string, Block> dicBlocks = new Dictionary<string, Block>();
        /// <summary>
        /// Control states keyed by name; this same dictionary object is handed to each micro-core
        /// created here.
        /// </summary>
        Dictionary<string, ControlState> dicControlStates = new Dictionary<string, ControlState>();

        //Interface to outside of container
        Dictionary<string, ExternalIOBlock> dicExternalInputs = new Dictionary<string, ExternalIOBlock>();
        Dictionary<string, ExternalIOBlock> dicExternalOutputs = new Dictionary<string, ExternalIOBlock>();
        /// <summary>
        /// Bus blocks on the container boundary; FabricComponent wraps each one in a PipelineBus.
        /// </summary>
        Dictionary<string, ExternalBusBlock> dicExternalBusInputs = new Dictionary<string, ExternalBusBlock>();
        Dictionary<string, ExternalBusBlock> dicExternalBusOutputs = new Dictionary<string, ExternalBusBlock>();


        /// <summary>
        /// Nested containers, which also sit in dicBlocks, kept apart so
        /// UpdateContainerStatusOutputs can recurse into them.
        /// </summary>
        Dictionary<string, ContainerBlock> dicContainerBlocks = new Dictionary<string, ContainerBlock>();
        /// <summary>
        /// Status outputs declared on this container, each mapped to the child block output that
        /// drives it; the join itself is made in GenerateStructure.
        /// </summary>
        Dictionary<StatusOutput, Output> dicNewStatusOutputs = new Dictionary<StatusOutput, Output>();

        /// <summary>
        /// Full names of views added through AddSignalView, with their display format; sorted so
        /// SignalDisplay lists them in name order.
        /// </summary>
        SortedDictionary<string, SignalFormat> dicSignalViews = new SortedDictionary<string, SignalFormat>();

        public ContainerBlock(string psName)
            : base(psName, "CONT")
        {
        }

        /// <summary>
        /// Uses a shift width of 0.
        /// </summary>
        public ALUBlock CreateALU(string psName, ALUType peType, int piWidth)
        {
            return CreateALU(psName, peType, piWidth, 0);
        }
        public ALUBlock CreateALU(string psName, ALUType peType, int piWidth, int piShiftWidth)
        {
            ALUBlock oALU = new ALUBlock(psName, peType, piWidth, piShiftWidth);
            dicBlocks.Add(psName, oALU);
            return oALU;
        }

        public ContainerBlock CreateContainerBlock(string psName)
        {
            ContainerBlock oContainer = new ContainerBlock(psName);
            dicBlocks.Add(psName, oContainer);
            dicContainerBlocks.Add(psName, oContainer);
            return oContainer;
        }

       public ExternalIOBlock CreateExternalInput(string psName, int piWidth)
        {
            ExternalIOBlock oExtIO = new ExternalIOBlock(psName, piWidth);
            dicBlocks.Add(psName, oExtIO);
            dicExternalInputs.Add(psName, oExtIO);
            // IN is driven from outside the container rather than by a block inside it, so its
            // connection check is told to ignore the missing driver.
            oExtIO.Inputs["IN"].IgnoreConnectionError = true;
            return oExtIO;

        }

        /// <summary>
        /// Unlike an external input, no port is exempted from the connection check here.
        /// </summary>
        public ExternalIOBlock CreateExternalOutput(string psName, int piWidth)
        {
            ExternalIOBlock oExtIO = new ExternalIOBlock(psName, piWidth);
            dicBlocks.Add(psName, oExtIO);
            dicExternalOutputs.Add(psName, oExtIO);
            return oExtIO;

        }

        public ExternalBusBlock CreateExternalBusInput(string psName, int piWidth)
        {
            ExternalBusBlock oExtBus = new ExternalBusBlock(psName, piWidth);
            dicBlocks.Add(psName, oExtBus);
            dicExternalBusInputs.Add(psName, oExtBus);
            // Both IN and LATCH are driven from outside, by the outer bus's Data and DataReady
            // lines in FabricComponent.
            oExtBus.Inputs["IN"].IgnoreConnectionError = true;
            oExtBus.ControlInputs["LATCH"].IgnoreConnectionError = true;
            return oExtBus;
        }

        public ExternalBusBlock CreateExternalBusOutput(string psName, int piWidth)
        {
            ExternalBusBlock oExtBus = new ExternalBusBlock(psName, piWidth);
            dicBlocks.Add(psName, oExtBus);
            // READ is driven from outside, by the negation of the outer bus's Stall line.
            oExtBus.ControlInputs["READ"].IgnoreConnectionError = true;
            dicExternalBusOutputs.Add(psName, oExtBus);
            return oExtBus;
        }

        public RAMBlock CreateRAM(string psName, int piWidth, int piDepth, bool pbRisingEdge)
        {
            RAMBlock RAM = new RAMBlock(psName, piWidth, piDepth, pbRisingEdge);
            dicBlocks.Add(psName, RAM);
            return RAM;
        }

        public ROMBlock CreateROM(string psName, int piWidth, int piDepth, bool pbRisingEdge)
        {
            ROMBlock ROM = new ROMBlock(psName, piWidth, piDepth);
            dicBlocks.Add(psName, ROM);
            return ROM;
        }

        public int AddROMValue(string psName, int piValue, bool pbCompact)
        {
            // Throws KeyNotFoundException for an unknown name and InvalidCastException if the
            // named block is not a ROMBlock; the returned int comes straight from
            // ROMBlock.AddValue.
            ROMBlock oROM = (ROMBlock)dicBlocks[psName];
            return oROM.AddValue(piValue, pbCompact);
        }

        public RegisterBlock CreateRegister(string psName, int piWidth, bool pbRisingEdge)
        {
            RegisterBlock oReg = new RegisterBlock(psName, piWidth, pbRisingEdge);
            dicBlocks.Add(psName, oReg);
            return oReg;
        }

        public MicroCoreTable GetMicroCore(string psName)
        {
            // An unknown name gives null, but a known name that belongs to another kind of block
            // throws InvalidCastException on the cast.
            if (dicBlocks.ContainsKey(psName))
            {
                MicroCoreBlock mcbMicroCore = (MicroCoreBlock)dicBlocks[psName];
                return mcbMicroCore.GetTable();
            }
            else
                return null;
        }

        public MicroCoreBlock CreateMicroCore(string psName, MicroCoreTable poTable)
        {
            // Passes this container's own control-state and status-output dictionaries as
            // references, not copies.
            MicroCoreBlock MicroCore = new MicroCoreBlock(psName, poTable, dicControlStates, dicStatusOutputs);
            dicBlocks.Add(psName, MicroCore);
            return MicroCore;
        }

        public ProgramROMBlock CreateProgramROM(string psName, MicroCoreTable poTable, string psProgramPath)
        {
            ProgramROMBlock ProgramROM = new ProgramROMBlock(psName, poTable, psProgramPath);
            dicBlocks.Add(psName, ProgramROM);
            return ProgramROM;
        }

        public ProgramROMRAMBlock CreateProgramROMRAM(string psName, MicroCoreTable poTable, string psROMProgramPath, string psRAMProgramPath, int piRAMOffset, int piDepth, int piConstWidth)
        {
            ProgramROMRAMBlock ProgramROMRAM = new ProgramROMRAMBlock(psName, poTable, psROMProgramPath, psRAMProgramPath, piRAMOffset, piDepth, piConstWidth);
            dicBlocks.Add(psName, ProgramROMRAM);
            return ProgramROMRAM;
        }

        public LogicBlock CreateLogicBlock(string psName, string psExpression)
        {
            LogicBlock Logic = new LogicBlock(psName, psExpression);
            dicBlocks.Add(psName, Logic);
            return Logic;
        }

        public ResizeBlock CreateResize(string psName, int piInputWidth, int piOutputWidth)
        {
            ResizeBlock Resizer = new ResizeBlock(psName, piInputWidth, piOutputWidth);
            dicBlocks.Add(psName, Resizer);
            return Resizer;
        }

        public ConstantBlock CreateConstant(string psName, int piValue, int piWidth)
        {
            ConstantBlock Constant = new ConstantBlock(psName, piValue, piWidth);
            dicBlocks.Add(psName, Constant);
            return Constant;
        }

        public CombineBlock CreateCombine(string psName, params int[] piWidths)
        {
            CombineBlock oCombine = new CombineBlock(psName, piWidths);
            dicBlocks.Add(psName, oCombine);
            return oCombine;
        }

        public BreakoutBlock CreateBreakout(string psName, params int[] piWidths)
        {
            BreakoutBlock Breakout = new BreakoutBlock(psName, piWidths);
            dicBlocks.Add(psName, Breakout);
            return Breakout;
        }

        /// <summary>
        /// Connects an output of one child block to an input of another, outside any control state;
        /// the source block and port come first, then the destination. Each of the four lookups
        /// throws KeyNotFoundException on an unknown name. Example: Join("X", "OUT", "OUT", "IN")
        /// ties register X's OUT to the IN of the block named OUT.
        /// </summary>
        public void Join(string psOutputBlock, string psOutputName, string psInputBlock, string psInputName)
        {
            Block biInputBlock, boOutputBlock;
            Input iInput;
            Output oOutput;

            biInputBlock = dicBlocks[psInputBlock];
            boOutputBlock = dicBlocks[psOutputBlock];
            iInput = biInputBlock.Inputs[psInputName];
            oOutput = boOutputBlock.Outputs[psOutputName];
            iInput.JoinDefault(oOutput); 
        }

        /// <summary>
        /// The state receives this container as its owner; a duplicate state name throws.
        /// </summary>
        public ControlState CreateControlState(string psName)
        {
            ControlState cs = new ControlState(this, psName);
            dicControlStates.Add(psName, cs);
            return cs;
        }

        public Dictionary<string, ControlState> ControlStates
        {
            get { return dicControlStates; }
        }

        public Dictionary<string, Block> Blocks
        {
            get { return dicBlocks; }
        }

        /// <summary>
        /// Builds the container's structure under ParentComponent in a fixed order.
        /// </summary>
        override internal void GenerateStructure()
        {
            // Control states are generated before any block is.
            foreach (ControlState oCS in ControlStates.Values)
            {
                oCS.GenerateStructure(ParentComponent);
            }

            NodeVector nvStatus;
            string sNVName;
            Output oOutput;

            // Each forwarded status output gets its own 1-bit vector, named from the status name
            // plus "_O", so DONE becomes DONE_O.
            foreach (StatusOutput oStatus in dicNewStatusOutputs.Keys)
            {
                nvStatus = new NodeVector(ParentComponent, oStatus.Name + "_O", 1);
                oStatus.LinkNodeVector(nvStatus);
            }

            // Gathers the children's status outputs into this container's dictionary before the
            // blocks generate.
            UpdateContainerStatusOutputs();

            foreach (Block oBlock in Blocks.Values)
            {
                // Each child generates under the same parent component, with this container's
                // clock and reset.
                oBlock.BaseGenerateStructure(ParentComponent, this.Clock, this.Reset);
                foreach (ControlInput oControlInput in oBlock.ControlInputs.Values)
                {
                    // A control input still without a vector after its block has generated gets a
                    // fresh one of the same width, named FullName plus "_CI", so every control
                    // input ends up linked.
                    if (oControlInput.NodeVector == null)
                    {
                        sNVName = oControlInput.FullName + "_CI";
                        oControlInput.LinkNodeVector(ParentComponent.CreateNodeVector(sNVName, oControlInput.Width));
                    }
                }
            }

            // Runs only after every block has generated; it joins each source output's vector to
            // the status vector made above.
            foreach (StatusOutput oStatus in dicNewStatusOutputs.Keys)
            {
                oOutput = dicNewStatusOutputs[oStatus];
                oOutput.NodeVector.Join(oStatus.NodeVector);
            }

            // Joins are expanded last, once all vectors exist.
            foreach (Block oBlock in Blocks.Values)
            {
                oBlock.ExpandJoins();
            }
        }

        /// <summary>
        /// Nested containers are updated first, depth-first, so their results are in place before
        /// this level scans its child blocks. Each child status output is stored under block name,
        /// underscore and output name; block A with output ZERO gives A_ZERO. A name already
        /// present is skipped, so repeated calls add nothing and never throw.
        /// </summary>
        internal void UpdateContainerStatusOutputs()
        {
            foreach (ContainerBlock oContainer in dicContainerBlocks.Values)
            {
                oContainer.UpdateContainerStatusOutputs();
            }

            string sName;
            foreach (Block oB in dicBlocks.Values)
            {
                foreach (StatusOutput oOutput in oB.StatusOutputs.Values)
                {
                    sName = oB.Name + "_" + oOutput.Name;
                    if (!dicStatusOutputs.ContainsKey(sName))
                        dicStatusOutputs.Add(sName, oOutput);
                }
            }
        }

        /// <summary>
        /// Children add their views first, then the base block, then one view for each status
        /// output of this container, named by that status output's ToString.
        /// </summary>
        override public void AddSignalViews()
        {
            SystemInterface oSystemInterface = ParentComponent.RapidHardware.SystemInterface;
            foreach (Block oB in Blocks.Values)
            {
                oB.AddSignalViews();
            }

            base.AddSignalViews();

            foreach (StatusOutput oStatus in StatusOutputs.Values)
            {
                oSystemInterface.AddSignalView(oStatus.ToString(), oStatus.NodeVector);
            }
        }

        //For external components connections
        public Dictionary<string, ExternalIOBlock> ExternalInputs
        {
            get { return dicExternalInputs; }
        }

        public Dictionary<string, ExternalIOBlock> ExternalOutputs
        {
            get { return dicExternalOutputs; }
        }

        public Dictionary<string, ExternalBusBlock> ExternalBusInputs
        {
            get { return dicExternalBusInputs; }
        }

        public Dictionary<string, ExternalBusBlock> ExternalBusOutputs
        {
            get { return dicExternalBusOutputs; }
        }

        /// <summary>
        /// Creates a status output on this container and records the child output that drives it;
        /// the link is made in GenerateStructure. An unknown block or output name throws
        /// KeyNotFoundException.
        /// </summary>
        public void CreateStatusOutput(string psStatusName, string psBlockName, string psOutputName)
        {
            StatusOutput oStatus = CreateStatusOutput(psStatusName);
            Block oBlock = Blocks[psBlockName];
            Output oOutput = oBlock.Outputs[psOutputName];
            dicNewStatusOutputs.Add(oStatus, oOutput);
        }

        public SignalView AddSignalView(string psBlock, string psName)
        {
            // Defaults the display format to binary.
            return AddSignalView(psBlock, psName, SignalFormat.Binary);
        }

        /// <summary>
        /// The block reports the full name its view was registered under. That name must be new
        /// here, because the sorted dictionary throws on a duplicate. The format is stored both
        /// here, for SignalDisplay, and on the system interface's view.
        /// </summary>
        public SignalView AddSignalView(string psBlock, string psName, SignalFormat peFormat)
        {
            Block oBlock = Blocks[psBlock];
            string psFullName = oBlock.AddSignalView(psName);
            dicSignalViews.Add(psFullName, peFormat);
            SignalView Signal = ParentComponent.RapidHardware.SystemInterface.GetSignalView(psFullName);
            Signal.SignalFormat = peFormat;
            return Signal;
        }
        
        /// <summary>
        /// Writes a header, the container name, one line for each non-hidden view added through
        /// AddSignalView in sorted name order, and a footer, all stamped with piClockTime.
        /// </summary>
        public void SignalDisplay(HardwareScript poScript, int piClockTime)
        {
            poScript.Echo(piClockTime, "----------------------------------------------- " + piClockTime.ToString());
            poScript.Echo(piClockTime, Name + " Signals");
            SignalView oView;
            foreach(string sName in dicSignalViews.Keys)
            {
                oView = ParentComponent.RapidHardware.SystemInterface.GetSignalView(sName);
                // Hidden views stay registered but are left out of the listing.
                if(!oView.Hidden)
                    poScript.SignalView(piClockTime, sName, dicSignalViews[sName]);
            }
            poScript.Echo(piClockTime, "-----------------------------------------------" + piClockTime.ToString());
        }
    }
}
