/*
 * Wraps a ContainerBlock in a component. A subclass defines blocks in DefineFabric, and
 * BaseDefineFabric then generates the container. It exposes the container's external inputs,
 * outputs, buses and control states as component-level node vectors and pipeline buses, keyed by
 * block or state name. Those dictionaries are later used to register signal views for outputs and
 * signal sources for inputs and control states. Generation ends with validation, which prints any
 * report and throws when the report mentions an error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using RapidHDL.Fabric;

namespace RapidHDL
{
    public class FabricComponent : Component
    {
        ContainerBlock oContainerBlock;
        public Dictionary<string, NodeVector> Inputs;
        public Dictionary<string, NodeVector> Outputs;
        public Dictionary<string, PipelineBus> InputBuses;
        public Dictionary<string, PipelineBus> OutputBuses;
        public Dictionary<string, NodeVector> ControlStates;
        public Dictionary<string, NodeVector> StatusBits;
        
        ClockComponent oClock;
        NodeVector nvReset;

        /// <summary>
        /// The container takes the component's name. The fabric is defined and generated at once,
        /// so DefineFabric runs inside this constructor, before any derived constructor body runs.
        /// </summary>
        public FabricComponent(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset)
            : base(poParentComponent, psName)
        {
            oClock = poClock;
            nvReset = pnvReset;
            
            oContainerBlock = new ContainerBlock(psName);

            Inputs = new Dictionary<string, NodeVector>();
            Outputs = new Dictionary<string, NodeVector>();
            InputBuses = new Dictionary<string, PipelineBus>();
            OutputBuses = new Dictionary<string, PipelineBus>();
            ControlStates = new Dictionary<string, NodeVector>();
            StatusBits = new Dictionary<string, NodeVector>();

            BaseDefineFabric();
        }

        /// <summary>
        /// Same as above, but generation is skipped when bBaseDefineFabric is false, leaving the
        /// caller to call BaseDefineFabric later; until then the public dictionaries stay empty.
        /// </summary>
        public FabricComponent(Component poParentComponent, string psName, ClockComponent poClock, NodeVector pnvReset, bool bBaseDefineFabric)
            : base(poParentComponent, psName)
        {
            oClock = poClock;
            nvReset = pnvReset;

            oContainerBlock = new ContainerBlock(psName);

            Inputs = new Dictionary<string, NodeVector>();
            Outputs = new Dictionary<string, NodeVector>();
            InputBuses = new Dictionary<string, PipelineBus>();
            OutputBuses = new Dictionary<string, PipelineBus>();
            ControlStates = new Dictionary<string, NodeVector>();
            StatusBits = new Dictionary<string, NodeVector>();

            if (bBaseDefineFabric)
                BaseDefineFabric();
        }

        public ContainerBlock ContainerBlock
        {
            get { return oContainerBlock; }
        }

        public void BaseDefineFabric()
        {
            // The subclass fills the container first; the container is then generated with this
            // component's clock and reset.
            DefineFabric();
            ContainerBlock.BaseGenerateStructure(this, oClock, nvReset);

            NodeVector nvVector;
            PipelineBus oBus;

            // Each external input gets a component vector with the same name and the width of IN,
            // joined to its IN port and published in Inputs.
            foreach (ExternalIOBlock oExternalIO in oContainerBlock.ExternalInputs.Values)
            {
                nvVector = new NodeVector(this, oExternalIO.Name, oExternalIO.Inputs["IN"].Width);
                oExternalIO.Inputs["IN"].NodeVector.Join(nvVector);
                Inputs.Add(oExternalIO.Name, nvVector);
            }

            // External outputs are handled the same way, using OUT and Outputs.
            foreach (ExternalIOBlock oExternalIO in oContainerBlock.ExternalOutputs.Values)
            {
                nvVector = new NodeVector(this, oExternalIO.Name, oExternalIO.Outputs["OUT"].Width);
                oExternalIO.Outputs["OUT"].NodeVector.Join(nvVector);
                Outputs.Add(oExternalIO.Name, nvVector);
            }

            // Input bus: Data feeds IN, DataReady drives LATCH, and the block's STALL status
            // drives the bus Stall.
            foreach (ExternalBusBlock oExternalBus in oContainerBlock.ExternalBusInputs.Values)
            {
                oBus = new PipelineBus(this, oExternalBus.Name, oExternalBus.Inputs["IN"].Width);
                oExternalBus.Inputs["IN"].NodeVector.Join(oBus.Data);
                oExternalBus.StatusOutputs["STALL"].NodeVector.Join(oBus.Stall);
                oExternalBus.ControlInputs["LATCH"].NodeVector.Join(oBus.DataReady);
                InputBuses.Add(oExternalBus.Name, oBus);
            }
            // Output bus: OUT feeds Data, READY drives DataReady, and READ is driven by the
            // negation of Stall, so the block reads while the bus is not stalled.
            foreach (ExternalBusBlock oExternalBus in oContainerBlock.ExternalBusOutputs.Values)
            {
                oBus = new PipelineBus(this, oExternalBus.Name, oExternalBus.Outputs["OUT"].Width);
                oExternalBus.Outputs["OUT"].NodeVector.Join(oBus.Data);
                oExternalBus.StatusOutputs["READY"].NodeVector.Join(oBus.DataReady);
                oExternalBus.ControlInputs["READ"].NodeVector.Join(!oBus.Stall);
                OutputBuses.Add(oExternalBus.Name, oBus);
            }

            // Each control state gets a 1-bit vector named after the state, joined to the state's
            // Input.
            foreach (ControlState oCL in oContainerBlock.ControlStates.Values)
            {
                nvVector = new NodeVector(this, oCL.Name, 1);
                oCL.Input.NodeVector.Join(nvVector);
                ControlStates.Add(oCL.Name, nvVector);
            }

            // The joins made above are expanded before validation.
            ContainerBlock.ExpandJoins();
            string sValidation = ContainerBlock.ValidateStructure();

            // An empty report is silent. A non-empty report is printed, and it becomes an
            // exception only when it contains the text ERROR; other messages are just printed.
            if (sValidation != "")
            {
                System.Console.Write(sValidation);
                if (sValidation.Contains("ERROR"))
                {
                    throw new Exception(sValidation);
                }
            }
        }

        /// <summary>
        /// Overridden by subclasses to create blocks and joins in ContainerBlock; the base does
        /// nothing.
        /// </summary>
        public virtual void DefineFabric()
        {
        }

        /// <summary>
        /// Outputs become views under their own name, and each output bus gets _DATA, _READY and
        /// _STALL views. Inputs are not viewed here; they are registered as sources in
        /// AddSignalSources.
        /// </summary>
        public void AddSignalViews()
        {
            oContainerBlock.AddSignalViews();

            PipelineBus oPipeline;

            foreach (string sOutput in Outputs.Keys)
            {
                RapidHardware.SystemInterface.AddSignalView(sOutput, Outputs[sOutput]);
            }

            foreach (string sOutput in OutputBuses.Keys)
            {
                oPipeline = OutputBuses[sOutput];
                RapidHardware.SystemInterface.AddSignalView(sOutput + "_DATA", oPipeline.Data);
                RapidHardware.SystemInterface.AddSignalView(sOutput + "_READY", oPipeline.DataReady);
                RapidHardware.SystemInterface.AddSignalView(sOutput + "_STALL", oPipeline.Stall);
            }
        }

        /// <summary>
        /// Control states and plain inputs become sources starting at 0. An input bus exposes
        /// _DATA and _READY as sources; its DataReady drives the internal LATCH, and its Stall is
        /// driven by the container's STALL status.
        /// </summary>
        public void AddSignalSources()
        {
            foreach(string sName in ControlStates.Keys)
            {
                RapidHardware.SystemInterface.AddSignalSource(sName, ControlStates[sName], 0);
            }
            PipelineBus oPipeline;
            foreach (string sInput in Inputs.Keys)
            {
                RapidHardware.SystemInterface.AddSignalSource(sInput, Inputs[sInput], 0);
            }
            foreach (string sInput in InputBuses.Keys)
            {
                oPipeline = InputBuses[sInput];
                RapidHardware.SystemInterface.AddSignalSource(sInput + "_DATA", oPipeline.Data, 0);
                RapidHardware.SystemInterface.AddSignalSource(sInput + "_READY", oPipeline.DataReady, 0);
            }
        }
    }
}
