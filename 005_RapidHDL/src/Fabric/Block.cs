/*
 * Holds a named fabric block's ports in four name-keyed dictionaries (data inputs, control inputs,
 * data outputs and status outputs) and drives the block through its later build stages. Ports are
 * made through the Create methods. BaseGenerateStructure then stores the parent component, clock
 * and reset, runs the overridable GenerateStructure, and finishes any outputs requested through
 * ResizeOutput. ExpandJoins, AddSignalViews and AddSignalView read ParentComponent, so they need
 * BaseGenerateStructure to have run first. Errors and warnings collect in one text field, which
 * ValidateStructure extends with each port's own findings.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    public class Block
    {
        protected string sName;
        protected Component ParentComponent;
        protected ClockComponent Clock;
        protected NodeVector Reset;
        protected string sBlockType;

        /// <summary>
        /// Port names are the keys, so creating a second port of the same kind with an existing
        /// name throws from Dictionary.Add.
        /// </summary>
        protected Dictionary<string, Input> dicInputs = new Dictionary<string, Input>();
        protected Dictionary<string, ControlInput> dicControlInputs = new Dictionary<string, ControlInput>();
        protected Dictionary<string, Output> dicOutputs = new Dictionary<string, Output>();
        protected Dictionary<string, StatusOutput> dicStatusOutputs = new Dictionary<string, StatusOutput>();

        /// <summary>
        /// Report text with one message per line; ReportError, ReportWarning and ValidateStructure
        /// all append to it.
        /// </summary>
        protected string sErrors = "";

        public Block(string psName, string psBlockType)
        {
            sName = psName;
            sBlockType = psBlockType;
        }

        public string BlockType
        {
            get { return sBlockType; }
        }

        internal Input CreateInput(string psName, int piWidth)
        {
            Input oInput = new Input(this, psName, piWidth);
            dicInputs.Add(psName, oInput);
            return oInput;
        }

        internal Output CreateOutput(string psName, int piWidth)
        {
            Output oOutput = new Output(this, psName, piWidth);
            dicOutputs.Add(psName, oOutput);
            return oOutput;
        }

        internal ControlInput CreateControlInput(string psName)
        {
            ControlInput oInput = new ControlInput(this, psName);
            dicControlInputs.Add(psName, oInput);
            return oInput;
        }

        internal StatusOutput CreateStatusOutput(string psName)
        {
            StatusOutput oOutput = new StatusOutput(this, psName);
            dicStatusOutputs.Add(psName, oOutput);
            return oOutput;
        }

        public Dictionary<string, Input> Inputs
        {
            get { return dicInputs; }
        }
        public Dictionary<string, Output> Outputs
        {
            get { return dicOutputs; }
        }
        public Dictionary<string, ControlInput> ControlInputs
        {
            get { return dicControlInputs; }
        }
        public Dictionary<string, StatusOutput> StatusOutputs
        {
            get { return dicStatusOutputs; }
        }

        /// <summary>
        /// Starts from the messages already reported and appends each port's non-empty validation
        /// result plus a newline. Ports are checked in this order: data inputs, control inputs,
        /// data outputs, status outputs. The combined text is stored back and returned, so an empty
        /// result means neither a port nor an earlier report raised a problem.
        /// </summary>
        internal virtual string ValidateStructure()
        {
            string sErrors = this.sErrors;
            string sError = "";
            Input oInput;
            Output oOutput;
            foreach (Input oDataInput in dicInputs.Values)
            {
                sError = oDataInput.ValidateStructure();
                if (sError != "") sErrors = sErrors + sError + "\n";
            }
            foreach (ControlInput oControlInput in dicControlInputs.Values)
            {
                oInput = oControlInput;
                sError = oInput.ValidateStructure();
                if (sError != "") sErrors = sErrors + sError + "\n";
            }
            foreach (Output oDataOutput in dicOutputs.Values)
            {
                sError = oDataOutput.ValidateStructure();
                if (sError != "") sErrors = sErrors + sError + "\n";
            }
            foreach (StatusOutput oStatusOutput in dicStatusOutputs.Values)
            {
                oOutput = oStatusOutput;
                sError = oOutput.ValidateStructure();
                if (sError != "") sErrors = sErrors + sError + "\n";
            }
            this.sErrors = sErrors;
            return sErrors;
        }

        public string Name
        {
            get { return sName; }
        }

        public override string ToString()
        {
            return sName;
        }

        internal virtual void GenerateStructure()
        {
        }

        /// <summary>
        /// GenerateStructure overrides read the ParentComponent, Clock and Reset set here. Resized
        /// outputs are wired only after GenerateStructure, because GenerateResizedOutput looks up
        /// the original output by name and throws if it does not exist yet.
        /// </summary>
        internal void BaseGenerateStructure(Component poParentComponent,ClockComponent poClock,NodeVector pnvReset)
        {
            this.ParentComponent = poParentComponent;
            this.Clock = poClock;
            this.Reset = pnvReset;
            this.GenerateStructure();
            foreach (string Key in dicResizedOutputs.Keys) GenerateResizedOutput(Key, dicResizedOutputs[Key]);
        }

        /// <summary>
        /// The message is built with SharedUtility from this block's name, so ValidateStructure
        /// returns it at the head of its result.
        /// </summary>
        internal void ReportError(string psError)
        {
            sErrors = sErrors + SharedUtility.BuildError(this.ToString(), psError) + "\n";
        }

        internal void ReportWarning(string psError)
        {
            sErrors = sErrors + SharedUtility.BuildWarning(this.ToString(), psError) + "\n";
        }

        /// <summary>
        /// Passes the parent component to every data and control input so each can expand its join;
        /// outputs are not visited.
        /// </summary>
        internal void ExpandJoins()
        {
            foreach (Input I in dicInputs.Values)
            {
                I.ExpandJoin(ParentComponent);
            }
            foreach (ControlInput I in dicControlInputs.Values)
            {
                I.ExpandJoin(ParentComponent);
            }
        }

        /// <summary>
        /// Registers only the data outputs, each under its ToString text; subclasses can override
        /// this to register other signals.
        /// </summary>
        public virtual void AddSignalViews()
        {
            SystemInterface objSystemInterface = ParentComponent.RapidHardware.SystemInterface;
            foreach (Output O in this.Outputs.Values)
            {
                objSystemInterface.AddSignalView(O.ToString(), O.NodeVector);
            }
        }

        /// <summary>
        /// Maps an original output name to the width requested for it; a second request for the
        /// same name throws.
        /// </summary>
        private Dictionary<string, int> dicResizedOutputs = new Dictionary<string, int>();

        /// <summary>
        /// The new output is created at once and named by appending the width, so "Q" resized to 8
        /// gives "Q8". It is wired to the original only later, in BaseGenerateStructure, so the
        /// original need not exist when this is called.
        /// </summary>
        public Output ResizeOutput(string psOutputName, int piWidth)
        {
            dicResizedOutputs.Add(psOutputName, piWidth);
            string sNewName = psOutputName+piWidth.ToString();
            return CreateOutput(sNewName, piWidth);
        }

        private void GenerateResizedOutput(string psOutputName, int piWidth)
        {
            string sNewName = psOutputName + piWidth.ToString();
            // Both lookups throw KeyNotFoundException if either output is missing when the
            // structure is generated.
            Output orgOutput = Outputs[psOutputName];
            Output newOutput = Outputs[sNewName];
            //join the original output to the new output
            orgOutput.NodeVector.Join(newOutput.NodeVector);
            // Example: original width 4, requested 8, so slice [4, 7] of the new vector is tied to
            // logic 0. A requested width at or below the original adds no padding.
            int orgWidth = orgOutput.NodeVector.Width;
            //if the new output is larger than the original output, join the extra upper bits to the logic-0 node
            if (orgWidth < piWidth) newOutput.NodeVector[orgWidth, piWidth-1].Join(0);
        }

        /// <summary>
        /// Looks the name up in inputs, control inputs, status outputs and data outputs, in that
        /// order. Each later match replaces the earlier one, so a name used by both a data input
        /// and a data output registers the output. The vector is registered under the port's
        /// FullName, which is returned; an unknown name throws.
        /// </summary>
        public string AddSignalView(string psName)
        {
            NodeVector oSignalView = null;
            string hierarchicalName = "";
            Input oInput;
            Output oOutput;
            if (dicInputs.ContainsKey(psName))
            {
                oInput = dicInputs[psName];
                oSignalView = oInput.NodeVector;
                hierarchicalName = oInput.FullName;
            }
            if (dicControlInputs.ContainsKey(psName))
            {
                oInput = dicControlInputs[psName];
                oSignalView = oInput.NodeVector;
                hierarchicalName = oInput.FullName;
            }
            if (dicStatusOutputs.ContainsKey(psName))
            {
                oOutput = dicStatusOutputs[psName];
                oSignalView = oOutput.NodeVector;
                hierarchicalName = oOutput.FullName;
            }
            if (dicOutputs.ContainsKey(psName))
            {
                oOutput = dicOutputs[psName];
                oSignalView = oOutput.NodeVector;
                hierarchicalName = oOutput.FullName;
            }

            if (oSignalView == null) throw new System.Exception("Signal named {" + psName + "} does not exist in block {" + this.Name + "}");

            ParentComponent.RapidHardware.SystemInterface.AddSignalView(hierarchicalName, oSignalView);

            return hierarchicalName;
        }
    }
}
