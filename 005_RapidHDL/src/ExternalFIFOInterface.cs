namespace RapidHDL
{
    // This is the primary means of communication between the PC and the hardware,
    // using the FIFOs on the transceiver board.
    public class ExternalFIFOInterface : Component
    {
        /// <summary>
        /// Output widths follow piWidthFromInternal and input widths follow piWidthFromExternal.
        /// </summary>
        public NodeVector OutputFIFOData; // data to PC FIFO
        public NodeVector OutputFIFOWrite; // signal PC to read FIFO
        public NodeVector OutputFIFORead; // request more from PC fifo

        public NodeVector InputFIFOData; // data from PC fifo
        public NodeVector InputStatusReg; // status register connecting to PC


        public NodeVector Test;


        
        public NodeVector OutputExternalFIFO;

        ClockComponent oClock; // Clock

        PipelineBus oBusInput; // Connected to external FIFO input
        PipelineBus oBusOutput; // Connected to external FIFO output

        NodeVector nvReset;

        public bool Enabled = false; // set to true to enable the module

        public ExternalFIFOInterface(Component poParentComponent, string psName, ClockComponent poClock,
            NodeVector pnvReset, 
           
            int piWidthFromExternal, // Number of bits in as far as this is concerned
            int piWidthFromInternal) // Number of bits out as far as this is concerned
            : base(poParentComponent, psName)
        {


            // Cable to input FIFO on tranceiver board
            OutputFIFOData = CreateNodeVector("o_fifo_data", piWidthFromInternal);
            OutputFIFOWrite = CreateNodeVector("o_fifo_write", 1);
            OutputFIFORead = CreateNodeVector("o_fifo_read", 1);

            // Cable to output FIFO on tranceiver board
            InputFIFOData = CreateNodeVector("i_fifo_data", piWidthFromExternal);
            // Status bit 1 is the FIFO full stall and bit 0 is the empty flag.
            InputStatusReg = CreateNodeVector("i_status_reg", 2);

            nvReset = pnvReset;

            // Internal logic
            oClock = poClock;
            oBusInput = new PipelineBus(this, "input_pipe", piWidthFromExternal);
            oBusOutput = new PipelineBus(this, "output_pipe", piWidthFromInternal);
        }


        public PipelineBus BusFromInternal
        {
            get // Receives
            {
                return oBusOutput;
            }
        }

        public PipelineBus BusFromExternal
        {
            get // Sends back to chip
            {
                return oBusInput;
            }
        }

        /// <summary>
        /// Enabled must be set before this runs, because the loopback is built only when it is
        /// false.
        /// </summary>
        public override void GenerateStructure()
        {

            NodeVector nvInputStall = InputStatusReg.Subset(this, 1, 1);
            NodeVector nvInputEmpty = InputStatusReg.Subset(this, 0, 0);

            // hook up interface to PipelineBus from FIFO reader

            oBusOutput.Data.Join(OutputFIFOData);
            oBusOutput.Stall.Join(nvInputStall); // FIFO from tranciver board 'write full' signal
            OutputFIFOWrite.Join(oBusOutput.DataReady); 
            oBusInput.Data.Join(InputFIFOData);
            // A FIFO word is read only when it is not empty and the pipeline is not stalled, so no
            // data is lost under backpressure.
            OutputFIFORead.Join(!oBusInput.Stall & !nvInputEmpty);
            oBusInput.DataReady.Join(!nvInputEmpty);

            // when the module is not enabled, loop the input straight back to the output
            if (Enabled == false)
            {
                PipelineStage oPipelineLoopback = new PipelineStage(this, 
                    "loopback", oClock, nvReset, BusFromExternal.Data.Width);

                oPipelineLoopback.InputBus.Join(BusFromExternal);


                int toCopy;
                // Loopback copies the narrower of the two widths; for 18 bits in and 14 out, only
                // 14 are copied.
                toCopy = oBusInput.Data.Width; 
                if (toCopy > oBusOutput.Data.Width) toCopy = oBusOutput.Data.Width;

                PipelineReMap oMap = new PipelineReMap(oPipelineLoopback.OutputBus, BusFromInternal);
                oMap.DefineMap(0, toCopy, 0, true);
                oMap.CompleteMap();
                // Output bits above the copied width are tied to zero so none are left undriven.
                if (toCopy < oBusOutput.Data.Width) oBusOutput.Data.Subset(
                    this, toCopy,
                   oBusOutput.Data.Width - 1).Join(0);
            }

        }
    }
}
