/*
 * Models one input port of a block. While the design is built, outputs join it as a sole driver,
 * as a default, through a generated select control input, or into a wired OR, and each join is
 * recorded in a dictionary. ExpandJoin later turns those records into hardware: a direct join to
 * one driver, an AssignmentMux over the select connections, an OrGate over the OR connections, or
 * an OrGate that also takes the mux result. LinkNodeVector must run before ExpandJoin, which joins
 * through the linked vector; ValidateStructure reports an error if it has not run.
 */
using System;
using System.Collections.Generic;

namespace RapidHDL.Fabric
{
    public class Input
    {
        protected NodeVector nvNodeVector;
        protected string sName;
        protected int iWidth;
        protected Block bkParentBlock;
        protected Dictionary<string, Output> dicConnections = new Dictionary<string, Output>();//"unique" tag for unique connections, otherwise "default" or the select input name.
        /// <summary>
        /// Maps each select control input's name to that control input; JoinWithSelect adds entries
        /// here under the same keys it uses in dicConnections, and ExpandJoin looks them up to feed
        /// the mux.
        /// </summary>
        protected Dictionary<string, ControlInput> dicConnectionSelect = new Dictionary<string, ControlInput>();
        /// <summary>
        /// Keyed by the output's full name (block and output), so outputs of different blocks that
        /// share a short name each get their own entry.
        /// </summary>
        protected Dictionary<string, Output> dicORConnections = new Dictionary<string, Output>();
        /// <summary>
        /// When set, an unconnected port gets neither the not-connected error in ValidateStructure
        /// nor the floating warning in ExpandJoin.
        /// </summary>
        internal bool IgnoreConnectionError = false;


        public Input(Block pbkParentBlock, string psName, int piWidth)
        {
            iWidth = piWidth;
            bkParentBlock = pbkParentBlock;
            sName = psName;
        }

        internal void LinkNodeVector(NodeVector pnvNodeVector)
        {
            nvNodeVector = pnvNodeVector;
        }

        public int Width
        {
            set { iWidth = value; }
            get { return iWidth; }
        }

        public NodeVector NodeVector
        {
            get { return nvNodeVector; }
        }

        public string Name
        {
            get { return sName; }
        }

        public override string ToString()
        {
            return bkParentBlock.ToString() + "." + sName;
        }

        /// <summary>
        /// Returns an empty string when every check passes, otherwise the concatenated messages; a
        /// null vector returns at once because the later checks read its width.
        /// </summary>
        internal string ValidateStructure()
        {
            string sError = "";

            if (nvNodeVector == null)
                return SharedUtility.BuildError(ToString(), "Node Vector Is Null");

            if (iWidth != nvNodeVector.Width)
                sError = SharedUtility.BuildError(ToString(), "Node Vector Width is " + nvNodeVector.Width + ", Expected " + iWidth);

            if (dicConnections.Count == 0 && dicORConnections.Count == 0 && !IgnoreConnectionError)
                sError += SharedUtility.BuildError(ToString(), "Node Vector is not connected.");

            // OR connections count as connected above, but only entries in dicConnections are
            // width-checked here, and a mismatch is only a warning.
            foreach (Output crOutput in dicConnections.Values)
            {
                if (crOutput.Width != iWidth)
                    sError += SharedUtility.BuildWarning(ToString(), "Connection {" + crOutput.ToString() + "} is width " + crOutput.Width + ", Expected " + iWidth);
            }

            return sError;
        }

        /// <summary>
        /// Dots become underscores, so a port "in" on a block that prints as "alu" gives "alu_in";
        /// ExpandJoin names the mux and OR gate it builds from this.
        /// </summary>
        public string FullName
        {
            get { return this.ToString().Replace('.', '_'); }
        }

        /// <summary>
        /// Adds an output to the wired OR and reports an error if a unique driver already holds the
        /// port; Dictionary.Add throws if the same full name is added twice.
        /// </summary>
        internal virtual void JoinOR(Output poOutput)
        {
            if (dicConnections.ContainsKey("unique"))
                bkParentBlock.ReportError("Input {" + this.ToString() + "} is not unique because of output {" + poOutput.ToString() + "}");

            dicORConnections.Add(poOutput.FullName, poOutput);
        }

        /// <summary>
        /// Claims the port for a single driver, reporting an error if any connection of either kind
        /// already exists; a second "unique" key makes Dictionary.Add throw.
        /// </summary>
        internal virtual void JoinUnique(Output poOutput)
        {
            if (dicConnections.Count > 0)
                bkParentBlock.ReportError("Input {" + this.ToString() + "} is not unique when trying to add output {" + poOutput.ToString() + "}");

            if (dicORConnections.Count > 0)
                bkParentBlock.ReportError("Input {" + this.ToString() + "} is not unique when trying to add output {" + poOutput.ToString() + "}");

            dicConnections.Add("unique", poOutput);
        }

        /// <summary>
        /// Records the fallback driver for the mux; a second Add under "default" throws, so only
        /// one default can exist.
        /// </summary>
        internal virtual void JoinDefault(Output poOutput)
        {
            if (dicConnections.ContainsKey("unique"))
                bkParentBlock.ReportError("Input {" + this.ToString() + "} is not unique because of output {" + poOutput.ToString() + "}");

            dicConnections.Add("default", poOutput);
        }

        /// <summary>
        /// Gives the output its own select line named Name + "_SELINPUT_" + the output's full name;
        /// port "d" and output "alu_q" give "d_SELINPUT_alu_q". An existing control input of that
        /// name on the parent block is reused, and the ContainsKey checks skip re-adding, so
        /// joining the same output again returns the same control input.
        /// </summary>
        internal virtual ControlInput JoinWithSelect(Output poOutput)
        {
            string sControlInputName;
            ControlInput crControlInput;

            if (dicConnections.ContainsKey("unique"))
                bkParentBlock.ReportError("Input {" + this.ToString() + "} is not unique because of output {" + poOutput.ToString() + "}");

            sControlInputName = Name + "_SELINPUT_" + poOutput.FullName;

            if (bkParentBlock.ControlInputs.ContainsKey(sControlInputName))
            {
                crControlInput = bkParentBlock.ControlInputs[sControlInputName];
            }
            else
            {
                crControlInput = bkParentBlock.CreateControlInput(sControlInputName);
            }

            if (!dicConnections.ContainsKey(crControlInput.Name))
                dicConnections.Add(crControlInput.Name, poOutput);

            if (!dicConnectionSelect.ContainsKey(crControlInput.Name))
                dicConnectionSelect.Add(crControlInput.Name, crControlInput);

            return crControlInput;
        }

        internal virtual void ExpandJoin(Component poParentComponent)
        {
            NodeVector poReducedVector;
            AssignmentMux crInputMux;
            OrGate crConnectionOr;
            Output crDefaultOutput = null;
            // With no connections of either kind, the node vector is left unjoined.
            if (dicConnections.Count == 0 && dicORConnections.Count == 0)
            {
                if (!IgnoreConnectionError)
                    bkParentBlock.ReportWarning("Input {" + this.ToString() + "} is floating, with no connections.");
            }
            else
            {
                if (dicConnections.Count > 0)
                {
                    // The first output enumerated becomes the default, but a "default" entry
                    // replaces it.
                    foreach (Output crOut in dicConnections.Values)
                    {
                        crDefaultOutput = crOut;
                        break;
                    }

                    if (dicConnections.ContainsKey("default"))
                    {
                        crDefaultOutput = dicConnections["default"];
                    }

                    // A single connection needs no mux and no select, so its vector is used as is.
                    if (dicConnections.Count == 1)
                    {
                        poReducedVector = crDefaultOutput.NodeVector;
                    }
                    else
                    {
                        // The mux takes the default output's vector at construction. Every other
                        // entry, except one keyed "default" or by the default output's own Name,
                        // adds its select vector and output vector, with the select looked up in
                        // dicConnectionSelect.
                        crInputMux = new AssignmentMux(poParentComponent, this.FullName + "_mux", iWidth, crDefaultOutput.NodeVector);

                        foreach (string sConnectionName in dicConnections.Keys)
                        {
                            if (sConnectionName != crDefaultOutput.Name && sConnectionName != "default")
                            {
                                ControlInput crConnectionSelect = dicConnectionSelect[sConnectionName];
                                Output crOut = dicConnections[sConnectionName];
                                crInputMux.AddAssignment(crConnectionSelect.NodeVector, crOut.NodeVector);
                            }
                        }

                        poReducedVector = crInputMux.OutputNodes;
                    }
                }
                else
                {
                    // Only OR connections exist, so there is no reduced vector to feed into the OR
                    // gate.
                    poReducedVector = null;
                }

                if (dicORConnections.Count == 0)
                {
                    nvNodeVector.Join(poReducedVector);
                }
                else
                {
                    if (poReducedVector == null)
                    {
                        if (dicORConnections.Count == 1)
                        {
                            foreach (Output crOut in dicORConnections.Values)
                            {
                                crDefaultOutput = crOut;
                                nvNodeVector.Join(crDefaultOutput.NodeVector);
                            }
                        }
                        else
                        {
                            // The gate gets one input per OR connection, filled in enumeration
                            // order: slot [0, 0] for the first output, [1, 1] for the second, and
                            // so on.
                            crConnectionOr = new OrGate(poParentComponent, this.FullName + "_OR", dicORConnections.Count);
                            nvNodeVector.Join(crConnectionOr.OutputNodes);
                            int i = 0;
                            foreach (Output crOut in dicORConnections.Values)
                            {
                                crDefaultOutput = crOut;
                                crConnectionOr.InputNodes[i, i].Join(crDefaultOutput.NodeVector);
                                i++;
                            }
                        }
                    }
                    else
                    {
                        // One extra input takes the reduced vector; with three OR outputs the gate
                        // has four inputs, slots 0 to 2 for the ORs and slot 3 for the reduced
                        // vector.
                        crConnectionOr = new OrGate(poParentComponent, this.FullName + "_OR", dicORConnections.Count + 1);
                        nvNodeVector.Join(crConnectionOr.OutputNodes);

                        int i = 0;
                        foreach (Output crOut in dicORConnections.Values)
                        {
                            crDefaultOutput = crOut;
                            crConnectionOr.InputNodes[i, i].Join(crDefaultOutput.NodeVector);
                            i++;
                        }

                        crConnectionOr.InputNodes[i, i].Join(poReducedVector);
                    }
                }
            }
        }
    }
}
