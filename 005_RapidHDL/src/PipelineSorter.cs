/*
 * Routes words from one input bus to named outputs by an address field. Input passes through an
 * input stage, and each DefineOutput adds an output stage fed with a remapped bit slice.
 * GenerateStructure then raises an output's DataReady only when the address matches its code, and
 * stalls the input stage when a matching output stalls. All outputs must be defined before
 * GenerateStructure, since the stall OR gate is sized by their count.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL
{
    public class PipelineSorter : Component
    {
        private Dictionary<string, PipelineStage> dicOutputs;
        private Dictionary<string, int> dicAddresses;
        public PipelineBus InputBus;
        private PipelineStage oInputStage;
        ClockComponent oClock;
        NodeVector nvReset;
        private NodeVector nvAddress;

        public PipelineSorter(Component poParentComponent, string psName,
            ClockComponent poClock, NodeVector pnvReset, int piWidth,
            int piAddressLSB, int piAddressWidth)
            : base(poParentComponent, psName)
        {
            InputBus = new PipelineBus(this, "input_bus", piWidth);
            oInputStage = new PipelineStage(this, "input_stage", poClock, pnvReset, piWidth);
            oInputStage.InputBus.Join(InputBus);

            dicOutputs = new Dictionary<string, PipelineStage>();
            dicAddresses = new Dictionary<string, int>();

            nvReset = pnvReset;
            oClock = poClock;

            nvAddress = CreateNodeVector("address", piAddressWidth);
            // The address is taken from the input stage's output bits LSB to LSB + width - 1; LSB
            // 4 with width 3 uses bits 4 to 6.
            nvAddress.Join(oInputStage.OutputBus.Data.Subset(this, piAddressLSB, piAddressLSB + piAddressWidth - 1));
        }

        public PipelineBus DefineOutput(string psName, int piAddress)
        {
            return DefineOutput(psName, piAddress, 0, InputBus.Data.Width);
        }

        public PipelineBus DefineOutput(string psName, int piAddress, int piLSB, int piWidth)
        {
            PipelineStage oOutputStage;

            oOutputStage = new PipelineStage(this, psName, oClock, nvReset, piWidth);
            PipelineReMap oReMap = new PipelineReMap(oInputStage.OutputBus, oOutputStage.InputBus);
            oReMap.DefineMap(piLSB, piWidth, 0, true);
            oReMap.CompleteMap(true);
            // Dictionary.Add throws on a repeated output name, after that output's stage has
            // already been built.
            dicOutputs.Add(psName, oOutputStage);
            dicAddresses.Add(psName, piAddress);
            return oOutputStage.OutputBus;
        }

        public override void GenerateStructure()
        {
            OrGate oOrGate = new OrGate(this, "stall_gate", dicOutputs.Count);
            oInputStage.OutputBus.Stall.Join(oOrGate.OutputNodes);
            int iCounter = 0;
            // The counter gives each output its own OR-gate input bit, in the dictionary's
            // enumeration order.
            foreach (string s in dicOutputs.Keys)
            {
                PipelineStage oOutputStage = dicOutputs[s];
                int iAddress = dicAddresses[s];

                Constant oConstant = new Constant(this, "const_" + iCounter.ToString(), nvAddress.Width, iAddress);
                NodeVector nvEquals = Operators.EQ(this, iAddress, nvAddress);
                nvEquals.Alias("select_" + iCounter.ToString());

                NodeVector nvDataReady = nvEquals & oInputStage.OutputBus.DataReady;
                oOutputStage.InputBus.DataReady.Join(nvDataReady);

                // Stall is masked by the select, so an output that is not addressed cannot stall
                // the input.
                NodeVector nvStall = oOutputStage.InputBus.Stall & nvEquals;
                nvStall.Join(oOrGate.InputNodes.Subset(this, iCounter, iCounter));
                iCounter++;
            }
        }
    }
}
