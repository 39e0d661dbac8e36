/*
 * Merges a number of pipeline inputs, fixed when the component is built, into one output pipeline
 * stage. Each input goes through its own stage. The DataReady bits of those stages feed a priority
 * encoder, whose output both selects the multiplexer input and, through a decoder, picks the one
 * input allowed to advance. Every other input is stalled, and all inputs are stalled when the
 * output stage stalls.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Forms;

namespace RapidHDL
{
    // this component can have any number of pipeline inputs determined at instantion time
    public class PipelineMergerPriority : Component
    {
        public PipelineBus OutputBus;
        private PipelineStage oPipeOut;
        /// <summary>
        /// Keys run from 0 to piInputs - 1 and give the index of the matching mux input and of the
        /// encoder and decoder bits; callers connect their sources to these buses.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, PipelineBus> InputBuses = new System.Collections.Generic.Dictionary<int, PipelineBus>();
        System.Collections.Generic.Dictionary<int, PipelineStage> dicPipesIn = new System.Collections.Generic.Dictionary<int, PipelineStage>();
        private int iWidth;
        private ClockComponent oClock;
        private NodeVector nvReset;

        public PipelineMergerPriority(Component poParentComponent, string psName, int piWidth, ClockComponent poClock, NodeVector pnvReset, int piInputs) : base(poParentComponent, psName)
        {
            iWidth = piWidth;
            oClock = poClock;
            nvReset = pnvReset;
            oPipeOut = new PipelineStage(this, "pipe_out", poClock, pnvReset, piWidth);

            OutputBus = oPipeOut.OutputBus;

            for (int i = 0; i < piInputs; i++)
            {
                PipelineStage oPipeIn = new PipelineStage(this, "pipe_in_" + i.ToString(), poClock, pnvReset, iWidth);
                dicPipesIn.Add(dicPipesIn.Count, oPipeIn);
                InputBuses.Add(InputBuses.Count, oPipeIn.InputBus);
            }
        }

        public override void GenerateStructure()
        {
            // Each mux input carries the data in bits 0 to iWidth - 1 and DataReady at bit iWidth,
            // so a width of 8 gives 9-bit inputs with the ready flag in bit 8.
            Mux oMux = new Mux(this, "merge_mux", iWidth + 1, InputBuses.Count);
            PriorityEncoder oEnc = new PriorityEncoder(this, "merge_encode", InputBuses.Count, oMux.SelectNodes.Width);
            Decoder oDecode = new Decoder(this, "merge_decode", oEnc.OutputNodes.Width, InputBuses.Count);

            // Output pipeline bus to multiplexer output
            oMux.OutputNodes[0, iWidth - 1].Join(oPipeOut.InputBus.Data);
            oMux.OutputNodes[iWidth, iWidth].Join(oPipeOut.InputBus.DataReady);

            // inputs to bus
            oMux.SelectNodes.Join(oEnc.OutputNodes);

            oEnc.OutputNodes.Join(oDecode.InputNodes);

            foreach (int iBuses in dicPipesIn.Keys)
            {
                PipelineStage oPipeIn = dicPipesIn[iBuses];
                // Input i stalls when the output stage stalls or when decoder bit i is 0, that is,
                // when it was not selected.
                NodeVector nvStall = oPipeOut.InputBus.Stall | !(oDecode.OutputNodes[iBuses, iBuses]);
                oPipeIn.OutputBus.Stall.Join(nvStall);

                NodeVector nvMuxInput = oMux.InputNodes[iBuses];
                oPipeIn.OutputBus.Data.Join(nvMuxInput[0, iWidth - 1]);
                oPipeIn.OutputBus.DataReady.Join(nvMuxInput[iWidth, iWidth]);

                oEnc.InputNodes[iBuses, iBuses].Join(oPipeIn.OutputBus.DataReady);
            }
        }//GenerateStructure
    }
}
