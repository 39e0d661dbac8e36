/*
 * Builds one pipeline stage that registers a data word and its data-ready flag, holding both while
 * the stage is stalled. The constructor creates the stall, data-ready, enable and data node
 * vectors and joins two PipelineBus objects to them. GenerateStructure then reads the InputData
 * width set there and adds the reset registers and the stall and enable logic. A stall arriving
 * from downstream is passed upstream only when the stage holds valid data.
 */
namespace RapidHDL
{
    public class PipelineStage : Component
    {
        public PipelineBus InputBus;
        public PipelineBus OutputBus;
        public NodeVector OutputStall;
        public NodeVector InputStall;
        public NodeVector OutputDataReady;
        public NodeVector InputDataReady;
        public NodeVector OutputEnable;
        public NodeVector InputData;
        public NodeVector OutputData;

        protected ClockComponent oClock;
        protected NodeVector nvReset;

        public PipelineStage(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset, int piWidth)
            : base(poParentComponent, psName)
        {
            oClock = poClock;
            nvReset = pnvReset;

            OutputStall = CreateNodeVector("STALL_O", 1);
            InputStall = CreateNodeVector("STALL_I", 1);

            OutputDataReady = CreateNodeVector("DATA_READY_O", 1);
            InputDataReady = CreateNodeVector("DATA_READY_I", 1);

            OutputEnable = CreateNodeVector("ENABLE_O", 1);

            InputData = CreateNodeVector("DATA_I", piWidth);
            OutputData = CreateNodeVector("DATA_O", piWidth);

            OutputBus = new PipelineBus(this, "in_bus", piWidth);
            InputBus = new PipelineBus(this, "out_bus", piWidth);

            //
            // Pipeline Outputs
            //
            OutputBus.Stall.Join(InputStall);
            OutputBus.DataReady.Join(OutputDataReady);
            OutputBus.Data.Join(OutputData);

            //
            // Pipeline Inputs
            //
            InputBus.Stall.Join(OutputStall);
            InputBus.DataReady.Join(InputDataReady);
            InputBus.Data.Join(InputData);
        }

        private void GenerateRegisters(int piWidth)
        {
        }

        public override void GenerateStructure()
        {
            // The data register width follows the InputData node count created from piWidth, so
            // the register matches both data vectors.
            int iLoopCount = InputData.Nodes.Count;

            //
            // ALGORITHM:
            // DataReady is a control bit which determines whether the data in DataIn is
            // valid; the iLoopCount is the number of data inputs to this pipline stage.
            //

            ResetReg oRegDataRegister = new ResetReg(this, "data_reg", oClock, iLoopCount, true, true, false);
            ResetReg oRegDataReady = new ResetReg(this, "reg_data_ready", oClock, 1, true, true, false);

            oRegDataRegister.ResetIn.Join(nvReset);
            oRegDataReady.ResetIn.Join(nvReset);
            // Reset clears both the held data and the data-ready flag to 0, so a stage that has
            // just been reset reports no valid data.
            oRegDataRegister.ResetTo.Join(0);
            oRegDataReady.ResetTo.Join(0);

            oRegDataReady.InputNodes.Join(InputDataReady);
            oRegDataReady.OutputNodes.Join(OutputDataReady);

            //
            // DataIn --> Register --> DataOut
            //

            oRegDataRegister.InputNodes.Join(InputData);
            oRegDataRegister.OutputNodes.Join(OutputData);

            //
            // output enable ---|
            // input data   ----|----> Register
            //

            oRegDataReady.EnableNodes.Join(OutputEnable);
            // Both registers share one enable, so the data word and its ready flag always load or
            // hold together.
            oRegDataRegister.EnableNodes.Join(OutputEnable);

            //
            // Logic
            //

            OutputStall.Join(OutputDataReady & InputStall);
            OutputEnable.Join(!OutputStall);
        }
    }
}
