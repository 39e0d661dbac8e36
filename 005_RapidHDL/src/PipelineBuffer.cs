namespace RapidHDL
{
    /// <summary>
    /// FIFO of piDepth buffer stages in a row: words pass straight through while nothing
    /// stalls, each stage holds one word while the output stalls, and the input stalls once
    /// all stages are full.
    /// </summary>
    public class PipelineBuffer : Component
    {
        public PipelineBus InputBus;
        public PipelineBus OutputBus;
        public PipelineBufferStage[] Stages;

        public PipelineBuffer(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset, int piWidth, int piDepth)
            : base(poParentComponent, psName)
        {
            InputBus = new PipelineBus(this, "input_bus", piWidth);
            OutputBus = new PipelineBus(this, "output_bus", piWidth);

            Stages = new PipelineBufferStage[piDepth];
            for (int i = 0; i < piDepth; i++)
            {
                Stages[i] = new PipelineBufferStage(this, "stage_" + i.ToString(), poClock, pnvReset, piWidth);
                if (i > 0)
                    Stages[i - 1].OutputBus.Join(Stages[i].InputBus);
            }
            Stages[0].InputBus.Join(InputBus);
            OutputBus.Join(Stages[piDepth - 1].OutputBus);
        }
    }
}
