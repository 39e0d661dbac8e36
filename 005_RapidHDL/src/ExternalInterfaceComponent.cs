/*
 * Builds the outermost hardware component: it wraps the top-level component, declares the external
 * pins, and wires them to an ExternalSignalInterface. Depending on settings, it also wires them to
 * the top level's test bus, SDRAM and FIFO interfaces. IntitializeExternalSignalInterface must run
 * first, because it creates every pin vector and the signal interface that
 * GenerateExternalSignalInterface and the simulation helpers use. ConnectSimulation registers the
 * named sources that SimulateWrite looks up, so it must run before any simulated write. Features
 * that are switched off keep their pins, with outputs tied to zero and inputs sunk.
 */
using System;
using System.Linq;

namespace RapidHDL
{
    public class ExternalInterfaceComponent : Component
    {
        /// <summary>
        /// Kept from construction, but added as a child only during initialization.
        /// </summary>
        private TopLevelComponent oTopLevel;
        private ExternalSignalInterface oExternalSignalInterface;

        public NodeVector ClockIn;
        public NodeVector ResetIn;
        public NodeVector StartIn;
        public NodeVector WriteIn;
        public NodeVector WriteAddressIn;
        public NodeVector ReadAddressIn;
        public NodeVector DataIn;
        public NodeVector DataOut;
        public NodeVector TestBusWrite;
        public NodeVector TestBusRead;
        public NodeVector FIFOIn;
        public NodeVector FIFOOut;
        public NodeVector FIFOWrite;
        public NodeVector FIFORead;
        public NodeVector FIFOStatus;
        public NodeVector RamIn;
        public NodeVector RamOut;
        public NodeVector RamWrite;
        public NodeVector RamRead;
        public NodeVector RamStatus;

        public ExternalInterfaceComponent(TopLevelComponent poTopLevelComponent)
            : base(poTopLevelComponent.RapidHardware, "external_interface")
        {
            oTopLevel = poTopLevelComponent;
        }
        
        /// <summary>
        /// Makes the top-level component a child and tells it about this wrapper, all before any
        /// pin exists.
        /// </summary>
        public void IntitializeExternalSignalInterface(int piReadAddressWidth, int piWriteAddressWidth, int piInputWidth, int piOutputWidth)
        {
            Components.Add("top_level_component", oTopLevel);
            oTopLevel.AttachExternalInteface(this);
            
            iHirarchyLevel = 0;


            // Main bus widths come from the arguments; the clock, reset, start and write strobes
            // are single bits.
            ClockIn         = CreateNodeVector("MAIN_CLK_I", 1);
            ResetIn         = CreateNodeVector("MAIN_RESET_I", 1); ResetIn.ForcedNodeStructure = NetStructure.Input;
            StartIn         = CreateNodeVector("MAIN_START_I", 1);
            WriteIn         = CreateNodeVector("MAIN_WRITE_I", 1);
            DataIn          = CreateNodeVector("MAIN_DATA_I", piInputWidth);
            ReadAddressIn   = CreateNodeVector("MAIN_READ_ADDR_I", piReadAddressWidth);
            WriteAddressIn  = CreateNodeVector("MAIN_WRITE_ADDR_I", piWriteAddressWidth);
            DataOut         = CreateNodeVector("MAIN_DATA_O", piOutputWidth);


            // The test bus, FIFO and RAM pin widths are fixed here whatever the arguments are, and
            // each of these pins has its direction forced.
            TestBusRead = CreateNodeVector("TEST_BUS_READ_I", 13);
            TestBusRead.ForcedNodeStructure = NetStructure.Input;
          
            
            TestBusWrite = CreateNodeVector("TEST_BUS_WRITE_O", 13);
            TestBusWrite.ForcedNodeStructure = NetStructure.Output;

            // FIFO and RAM inputs are created with Source flow and forced to Input, and their
            // outputs are forced to Output. Widths differ by direction: the FIFO takes 18 bits in
            // and 16 out, and the RAM takes 48 in and 64 out.
            FIFOIn = CreateNodeVector("FIFO_I", 18, NodeFlowType.Source); FIFOIn.ForcedNodeStructure = NetStructure.Input;
            FIFOStatus = CreateNodeVector("FIFO_STATUS_I", 2, NodeFlowType.Source); FIFOStatus.ForcedNodeStructure = NetStructure.Input;
            FIFOOut = CreateNodeVector("FIFO_O", 16); FIFOOut.ForcedNodeStructure = NetStructure.Output;
            FIFORead = CreateNodeVector("FIFO_READ_O", 1); FIFORead.ForcedNodeStructure = NetStructure.Output;
            FIFOWrite = CreateNodeVector("FIFO_WRITE_O", 1); FIFOWrite.ForcedNodeStructure = NetStructure.Output;

            RamIn = CreateNodeVector("RAM_I", 48, NodeFlowType.Source); RamIn.ForcedNodeStructure = NetStructure.Input;
            RamStatus = CreateNodeVector("RAM_STATUS_I", 4, NodeFlowType.Source); RamStatus.ForcedNodeStructure = NetStructure.Input;
            RamOut = CreateNodeVector("RAM_O", 64); RamOut.ForcedNodeStructure = NetStructure.Output;
            RamRead = CreateNodeVector("RAM_READ_O", 1); RamRead.ForcedNodeStructure = NetStructure.Output;
            RamWrite = CreateNodeVector("RAM_WRITE_O", 1); RamWrite.ForcedNodeStructure = NetStructure.Output;

            // The constructor takes the write address width before the read width, the reverse of
            // this method's parameter order.
            oExternalSignalInterface = new ExternalSignalInterface(this,
                                                                   "signal_interface",
                                                                   piWriteAddressWidth,
                                                                   piReadAddressWidth,
                                                                   piInputWidth,
                                                                   piOutputWidth);
            

            
            // Only the main bus pins pass through the signal interface; the test bus, FIFO and RAM
            // pins are wired in GenerateExternalSignalInterface.
            oExternalSignalInterface.ResetIn.Connection = ResetIn;
            oExternalSignalInterface.ClockIn.Connection = ClockIn;
            oExternalSignalInterface.StartIn.Connection = StartIn;
            oExternalSignalInterface.WriteIn.Connection = WriteIn;
            oExternalSignalInterface.DataIn.Connection = DataIn;
            oExternalSignalInterface.DataOut.Connection = DataOut;
            oExternalSignalInterface.ReadAddressIn.Connection = ReadAddressIn;
            oExternalSignalInterface.WriteAddressIn.Connection = WriteAddressIn;

        }

        /// <summary>
        /// For each optional feature, either connects the pins to the top level's matching
        /// interface, or drives the outputs to constant 0 and passes the inputs to
        /// Utility.SinkExtraBits. That way every pin is connected under either setting. The
        /// top-level interfaces for the enabled settings must already exist.
        /// </summary>
        public void GenerateExternalSignalInterface()
        {
            if( RapidHardware.Settings.UseTestBus )
            {
                RapidHardware.Structure.TopLevelComponent.TestBusRead.Connection = TestBusRead;
                RapidHardware.Structure.TopLevelComponent.TestBusWrite.Connection = TestBusWrite;        
            }
            else
            {
                TestBusWrite.Join(0);
                Utility.SinkExtraBits(this, TestBusRead);        
            }

            if (RapidHardware.Settings.UseSDRAM)
            {
                RapidHardware.Structure.TopLevelComponent.SDRAMInterface.OutputFIFOData.Connection = RamOut;
                RapidHardware.Structure.TopLevelComponent.SDRAMInterface.OutputFIFORead.Connection = RamRead;
                RapidHardware.Structure.TopLevelComponent.SDRAMInterface.OutputFIFOWrite.Connection = RamWrite;
                RapidHardware.Structure.TopLevelComponent.SDRAMInterface.InputStatusReg.Connection = RamStatus;
                RapidHardware.Structure.TopLevelComponent.SDRAMInterface.InputFIFOData.Connection = RamIn;
            }
            else
            {
                RamOut.Join(0);
                RamRead.Join(0);
                RamWrite.Join(0);

                Utility.SinkExtraBits(this, RamStatus);
                Utility.SinkExtraBits(this, RamIn);
            }

            if (RapidHardware.Settings.UseFIFO)
            {
                RapidHardware.Structure.TopLevelComponent.FIFOInterface.OutputFIFOData.Connection = FIFOOut;
                RapidHardware.Structure.TopLevelComponent.FIFOInterface.OutputFIFORead.Connection = FIFORead;
                RapidHardware.Structure.TopLevelComponent.FIFOInterface.OutputFIFOWrite.Connection = FIFOWrite;
                RapidHardware.Structure.TopLevelComponent.FIFOInterface.InputStatusReg.Connection = FIFOStatus;
                RapidHardware.Structure.TopLevelComponent.FIFOInterface.InputFIFOData.Connection = FIFOIn;
            }
            else
            {
                FIFOOut.Join(0);
                FIFORead.Join(0);
                FIFOWrite.Join(0);
                
                Utility.SinkExtraBits( this, FIFOStatus );
                Utility.SinkExtraBits( this, FIFOIn );
            }

            
            // The signal interface's structure is generated only after all feature pins are
            // settled.
            oExternalSignalInterface.BaseGenerateStructure();

            // Ties DataOut to a vector of equal width owned by the system interface, named
            // data_out_external.
            NodeVector oDataOut = new NodeVector(RapidHardware.SystemInterface, "data_out_external", DataOut.Nodes.Count);
            oDataOut.Connection = DataOut;

            // MainReset is optional on the top level; when present it is driven from the external
            // reset pin.
            if( RapidHardware.Structure.TopLevelComponent.MainReset != null )
            {
                RapidHardware.Structure.TopLevelComponent.MainReset.Connection = ResetIn;
            }

        }

        /// <summary>
        /// Registers three named sources, each starting at 0 and flagged as an interface source: a
        /// one-bit MAIN_RESET on the reset pin, plus sources built on the write address and data
        /// pins.
        /// </summary>
        public void ConnectSimulation()
        {
            SignalSource oReset = RapidHardware.SystemInterface.AddSignalSource("MAIN_RESET", 1, 0);
            oReset.ConnectNodeVector(ResetIn, 0);
            oReset.InterfaceSource = true;

            RapidHardware.SystemInterface.AddSignalSource("MAIN_WRITE_ADDRESS",  WriteAddressIn, 0 ).InterfaceSource = true;
            RapidHardware.SystemInterface.AddSignalSource("MAIN_DATA", DataIn, 0 ).InterfaceSource = true;
        }

        /// <summary>
        /// Sets the address and data sources, then toggles the write clock twice: one full cycle
        /// that leaves the clock at its starting level. This relies on ConnectSimulation having
        /// registered the source names.
        /// </summary>
        public void SimulateWrite(int iAddress, int iValue )
        {
            SignalSource oData = RapidHardware.SystemInterface.GetSignalSource("MAIN_DATA");
            SignalSource oWriteAddress = RapidHardware.SystemInterface.GetSignalSource("MAIN_WRITE_ADDRESS");
            ClockSink oWriteClock = oExternalSignalInterface.WriteClock;

            oWriteAddress.ValueAsInt = iAddress;
            oData.ValueAsInt = iValue;
            
            oWriteClock.ToggleClock();
            oWriteClock.ToggleClock();
        }

        #region Properies

        public ExternalSignalInterface ExternalSignalInterface
        {
            get
            {
                return oExternalSignalInterface;
            }
        }
        
        #endregion
    }
}
