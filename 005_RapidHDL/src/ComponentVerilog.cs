/*
 * Writes a component's structure out as one Verilog module file in the "temp" folder under the
 * output path, and writes that component's instance into its parent's module.
 * TransformStructureToVerilog sets the order: OpenVerilogFile picks a free module name and opens
 * the shared writer, the header writes the port list and declarations, each child writes its
 * instance line into this file, the component adds its own body, and then the footer and
 * CloseVerilogFile finish the file. On close, a file identical to an earlier numbered version is
 * deleted and the earlier name is reused. GetDependencyList walks the child tree so that
 * instantiated modules come before the modules that use them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace RapidHDL
{
    /// <summary>
    /// Handles Verilog output for components
    /// </summary>
    public class ComponentVerilog
    {
        private const string VERILOG_EXTENTION = ".v";
        /// <summary>
        /// Every WriteVerilog* method writes through this writer, which is open only between
        /// OpenVerilogFile and CloseVerilogFile, so all writes must happen in that window.
        /// </summary>
        private TextWriter oTextWriter;

        /// <summary>
        /// Starts as ComponentTypeId. OpenVerilogFile may add a numeric suffix, and
        /// CloseVerilogFile may switch it back to an earlier identical module's name; instance
        /// lines, the dependency list and FileName all use the current value.
        /// </summary>
        public string VerilogModuleName;
        public string VerilogText;

        private Component oComponent;

        public Component ParentComponent { get { return oComponent; } }
        public ComponentVerilog(Component poComponent)
        {
            oComponent = poComponent;
            VerilogText = "";
            VerilogModuleName = oComponent.ComponentTypeId;
        }

        // ==========================================================================
        // Verilog
        // ==========================================================================
        private void WriteVerilogHeader()
        {
            VerilogTraceLog("Writing Verilog Header");

            // write module name and port declaration
            string output;
            // The module name must stay alone on this first line, because RenameVerilogFile
            // replaces the first line of a file with a new module line.
            output = "module " + VerilogModuleName;

            WriteVerilogText(output);

            // One counter runs over inputs and then outputs, so "(" goes on the first port and
            // ");" on the last, whichever list they fall in. Example: inputs A and B plus output Y
            // give the lines "(A,", "B," and "Y);" after "module Name".
            int iNodeVectorCount = 0;
            int iTotalNodeVectorCount = oComponent.InputNodeVectors.Count + oComponent.OutputNodeVectors.Count;
            NodeVector oNodeVector;

            foreach (object o in oComponent.InputNodeVectors)
            {
                oNodeVector = (NodeVector)o;
                VerilogTraceLog("Writing Input Port", oNodeVector);

                output = oNodeVector.Name;

                iNodeVectorCount++;
                if (iNodeVectorCount == 1)
                    output = "(" + output;
                if (iNodeVectorCount < iTotalNodeVectorCount)	// do comma for all but last
                    output += ",";
                else									// do close for last
                    output += ");";
                WriteVerilogText(output, 1);

            }

            foreach (object o in oComponent.OutputNodeVectors)
            {
                oNodeVector = (NodeVector)o;
                VerilogTraceLog("Writing Output Port", oNodeVector);

                output = oNodeVector.Name;

                iNodeVectorCount++;
                if (iNodeVectorCount == 1)
                    output = "(" + output;
                if (iNodeVectorCount < iTotalNodeVectorCount)	// do comma for all but last
                    output += ",";
                else									// do close for last
                    output += ");";
                WriteVerilogText(output, 1);

            }

            WriteVerilogSkip();

            // input declarations
            foreach (object o in oComponent.InputNodeVectors)
            {
                oNodeVector = (NodeVector)o;
                // Each declaration puts the bit range before the name: a Size 8 vector named D
                // becomes "input [7:0] D;", and a Size 1 vector becomes just "input D;".
                output = "input " + NodeVectorAsVerilogBitVectorDeclaration(oNodeVector) + ";";
                WriteVerilogText(output, 2);
            }
            WriteVerilogSkip();

            // output declarations
            foreach (object o in oComponent.OutputNodeVectors)
            {
                oNodeVector = (NodeVector)o;
                output = "output " + NodeVectorAsVerilogBitVectorDeclaration(oNodeVector) + ";";
                WriteVerilogText(output, 2);
            }
            WriteVerilogSkip();


            // wire declarations for wires that only implement connection across net
            foreach (object o in oComponent.ConnectionOnlyNodeVectors)
            {
                oNodeVector = (NodeVector)o;
                output = "wire " + NodeVectorAsVerilogBitVectorDeclaration(oNodeVector) + ";";
                WriteVerilogText(output, 2);
            }
            WriteVerilogSkip();


            // wire declarations for redundant wires
            foreach (object o in oComponent.RedundantNodeVectors)
            {
                oNodeVector = (NodeVector)o;
                output = "wire " + NodeVectorAsVerilogBitVectorDeclaration(oNodeVector) + ";";
                WriteVerilogText(output, 2);
            }
            WriteVerilogSkip();
        }

        private void WriteVerilogFooter()
        {
            WriteVerilogSkip();
            WriteVerilogText("endmodule");
        }

        /// <summary>
        /// Writes the redundant-vector assigns first and then one instance per child component.
        /// Each child is handed this object and writes through this object's writer, not its own,
        /// so its instance lands in this file.
        /// </summary>
        private void WriteVerilogChildComponentDeclarations()
        {
            WriteVerilogSkip();
            VerilogTraceLog("Writing Verilog Wiring");
            WriteVerilogHeadingComment("Redundant Wiring");

            //write child node vec nets
            WriteVerilogNetDeclarations();

            WriteVerilogHeadingComment("Subcomponet Declarations");

            foreach (Component oComp in oComponent.Components.Values)
            {
                WriteVerilogSkip();
                VerilogTraceLog("Getting child component declaration for {" + oComponent.HirarchicalName + "}");
                oComp.ComponentVerilog.WriteVerilogComponentDeclaration(this);
            }
            WriteVerilogSkip();
        }

        protected void WriteVerilogComponentDeclaration(ComponentVerilog poComponentVerilog)
        {
            int iNodeVectorCount, iTotalNodeVectorCount;
            string sComma = "";
            string sParentNic = "";

            // A child with no outputs gets no module file from TransformStructureToVerilog, so it
            // is not instantiated here; only a comment marks its place in the parent.
            if (oComponent.OutputNodeVectors.Count == 0)
            {
                poComponentVerilog.WriteVerilogComment("Skipping  " + VerilogModuleName + " with 0 outputs.");
                return;
            }

            VerilogTraceLog("Writing Component Declaration For Parent Component");

            // write module name and port declaration
            poComponentVerilog.WriteVerilogText(VerilogModuleName + " " + oComponent.Name + " (");

            // This uses the same single counter as the header, so every port connection except the
            // last ends in a comma and ");" follows on its own line. Example: ports A, B and Y
            // give ".A(...),", ".B(...)," and ".Y(...)", then ");".
            iNodeVectorCount = 0;
            iTotalNodeVectorCount = oComponent.InputNodeVectors.Count + oComponent.OutputNodeVectors.Count;

            NodeVector oNodeVector;
            foreach (object o in oComponent.InputNodeVectors)
            {
                oNodeVector = (NodeVector)o;

                iNodeVectorCount++;
                if (iNodeVectorCount < iTotalNodeVectorCount)	// do comma for all but last
                    sComma = ",";
                else									// do close for last
                    sComma = "";

                // The connecting expression is built from the nets as seen from the child's
                // parent, which is the module being written, so it names that module's vectors.
                sParentNic = VerilogNodeVectorCriticalPortMap(oNodeVector, oComponent.ParentComponent);
                poComponentVerilog.WriteVerilogText("." + oNodeVector.Name + "(" + sParentNic + ")" + sComma, 2);
                VerilogTraceLog("Parent Input Port Map: '" + sParentNic + "'", oNodeVector);
            }

            foreach (object o in oComponent.OutputNodeVectors)
            {
                oNodeVector = (NodeVector)o;

                iNodeVectorCount++;
                if (iNodeVectorCount < iTotalNodeVectorCount)	// do comma for all but last
                    sComma = ",";
                else									// do close for last
                    sComma = "";

                sParentNic = VerilogNodeVectorCriticalPortMap(oNodeVector, oComponent.ParentComponent);
                poComponentVerilog.WriteVerilogText("." + oNodeVector.Name + "(" + sParentNic + ")" + sComma, 2);
                VerilogTraceLog("Parent Output Port Map: '" + sParentNic + "'", oNodeVector);
            }
            poComponentVerilog.WriteVerilogText(");", 1);
        }
        /// <summary>
        /// The steps must run in this order: the file must be open before any write, the header and
        /// instances come before the component's own body, and the footer must be written before
        /// CloseVerilogFile compares the file and possibly deletes it. A component with no outputs
        /// gets no file, and both paths return true.
        /// </summary>
        public bool TransformStructureToVerilog()
        {
            if (oComponent.OutputNodeVectors.Count == 0)
                return true;

            VerilogTraceLog("************* Opening File For Verilog Export *****************");

            VerilogText = "";

            OpenVerilogFile();
            WriteVerilogHeader();
            WriteVerilogChildComponentDeclarations();

            VerilogTraceLog("-------- Start Inherited Verilog Transform Function ----------------");
            // This runs while the file is still open, after the child instances and before
            // endmodule.
            oComponent.TransformStructureToVerilog();
            VerilogTraceLog("-------- End Inherited Verilog Transform Function ----------------");

            WriteVerilogFooter();

            CloseVerilogFile();
            VerilogTraceLog("************* FINISHED File For Verilog Export *****************");

            return true;
        }

        public void OpenVerilogFile()
        {
            // Names are tried as Type, Type2, Type3 and so on, and the first one with no file in
            // the temp folder is taken. For example, with Adder.v and Adder2.v present the module
            // becomes Adder3. The suffix 1 is never used.
            VerilogModuleName = oComponent.ComponentTypeId;

            string sTempPath = oComponent.RapidHardware.Settings.OutputPath + "temp\\";
            int iSuffix = 1;
            sTempPath = oComponent.RapidHardware.Settings.OutputPath + "temp\\";
            while (TextFile.FileExists(sTempPath, VerilogModuleName + VERILOG_EXTENTION))
            {
                iSuffix++;
                VerilogModuleName = oComponent.ComponentTypeId + iSuffix.ToString();
            }

            VerilogTraceLog("Set Module Name to " + VerilogModuleName);
            oTextWriter = TextFile.OpenFileReWrite(sTempPath, VerilogModuleName + VERILOG_EXTENTION);
        }

        /// <summary>
        /// Copies the old module file to the new name, writing "module NewName" in place of the
        /// first line and copying the rest unchanged. This relies on the header keeping the module
        /// name alone on the first line. The old file is left in place.
        /// </summary>
        public void RenameVerilogFile(string psOldName, string psNewName)
        {
            TextReader oTextReader;
            TextWriter oTextWriter;

            string sTempPath = oComponent.RapidHardware.Settings.OutputPath + "temp\\";

            oTextReader = TextFile.OpenFileRead(sTempPath, psOldName + VERILOG_EXTENTION);
            oTextWriter = TextFile.OpenFileReWrite(sTempPath, psNewName + VERILOG_EXTENTION);

            oTextWriter.WriteLine("module " + psNewName);

            //skip first line
            oTextReader.ReadLine();

            //copy the rest
            oTextWriter.Write(oTextReader.ReadToEnd());

            oTextReader.Close();
            oTextWriter.Close();
        }

        /// <summary>
        /// Compares the new file with earlier files named ComponentTypeId, ComponentTypeId2,
        /// ComponentTypeId3... in turn. On a match, the new file is deleted and the existing name
        /// is reused, so identical modules share one definition.
        /// </summary>
        public void CloseVerilogFile()
        {
            string sCompare;
            int iSuffix = 1;

            string sTempPath = oComponent.RapidHardware.Settings.OutputPath + "temp\\";

            // The writer is closed first so the finished text is on disk before it is compared
            // with older files.
            oTextWriter.Close();
            bool bMatchFound = false;

            VerilogTraceLog("Closed Text Written To '" + VerilogModuleName + ".v'");

            sCompare = oComponent.ComponentTypeId;
            // Only names earlier in the Type, Type2, ... sequence are checked: the loop ends at
            // the first missing file or when it reaches this module's own name. Example: a new
            // Adder3 is compared with Adder and then Adder2.
            while (TextFile.FileExists(sTempPath, sCompare + VERILOG_EXTENTION) & sCompare != VerilogModuleName)
            {
                if (TextFile.CheckFilesMatch(sTempPath, sCompare + VERILOG_EXTENTION, VerilogModuleName + VERILOG_EXTENTION, 2))
                {
                    VerilogTraceLog("VerilogModule '" + VerilogModuleName + "' matches '" + sCompare + "' so reverting.");

                    // The new duplicate file is deleted and its name dropped, so parents
                    // instantiate the existing identical module instead.
                    TextFile.DeleteFile(sTempPath, VerilogModuleName + VERILOG_EXTENTION);
                    VerilogModuleName = sCompare;
                    bMatchFound = true;
                    break;
                }
                iSuffix++;
                sCompare = oComponent.ComponentTypeId + iSuffix.ToString();
            }

            if (!bMatchFound)
            {
                // Only modules kept as new files are passed to AddXSTScript, so each distinct
                // module is added once.
                XilinxTools.AddXSTScript(VerilogModuleName + VERILOG_EXTENTION);
            }

            VerilogTraceLog("VerilogModule '" + VerilogModuleName + "' matches '" + sCompare + "' so reverting.");

        }

        public void WriteVerilogSkip()
        {
            WriteVerilogText("", 0);
        }

        public void WriteVerilogComment(string psHeading)
        {
            WriteVerilogHeadingComment(psHeading, 0);
        }

        public void WriteVerilogComment(string psHeading, int piIndent)
        {
            WriteVerilogText("// " + psHeading, piIndent);
        }

        public void WriteVerilogHeadingComment(string psHeading)
        {
            WriteVerilogHeadingComment(psHeading, 0);
        }

        public void WriteVerilogHeadingComment(string psHeading, int piIndent)
        {
            WriteVerilogSkip();
            WriteVerilogText("//" + Utility.StringRepeat("*", 5) + "  " + psHeading + "  " + Utility.StringRepeat("*", 5), piIndent);
            WriteVerilogSkip();
        }

        public void WriteVerilogText(string psText)
        {
            WriteVerilogText(psText, 0);
        }

        /// <summary>
        /// Each indent level is three spaces, so level 2 gives six spaces; zero or negative levels
        /// add none.
        /// </summary>
        public void WriteVerilogText(string psText, int piIndent)
        {
            string sIndent = "";

            if (piIndent > 0)
                sIndent = Utility.StringRepeat(" ", 3 * piIndent);

            oTextWriter.WriteLine(sIndent + psText);
        }

        /// <summary>
        /// This is the reference form: a Size 8 vector D gives "D[7:0]", and a Size 1 vector gives
        /// just "D".
        /// </summary>
        public string NodeAsVerilogBitVector(NodeVector poNodeVector)
        {
            string sBitVector = poNodeVector.Name;
            if (poNodeVector.Size == 1)
                return sBitVector;

            int iWidth = poNodeVector.Size - 1;
            sBitVector = sBitVector + "[" + iWidth.ToString() + ":0]";
            return sBitVector;
        }

        public string NodeVectorAsVerilogBitVectorDeclaration(NodeVector poNodeVector)
        {
            string sDeclaration = poNodeVector.Name;
            if (poNodeVector.Size == 1)
                return sDeclaration;

            int iWidth = poNodeVector.Size - 1;
            sDeclaration = "[" + iWidth.ToString() + ":0] " + sDeclaration;
            return sDeclaration;
        }

        /// <summary>
        /// Builds a Verilog concatenation that names, for each node of poNodeVector, the critical
        /// node of its net as seen from poComponent. Runs of nodes from the same vector at
        /// consecutive positions are merged into one slice, and a run covering a whole vector uses
        /// the bare name. Each new run is put in front of the earlier ones, so the first node in
        /// poNodeVector.Nodes ends up rightmost. Example: critical nodes A0, A1 and B3, with A 4
        /// bits wide, give "{B[3],A[1:0]}".
        /// </summary>
        public string VerilogNodeVectorCriticalPortMap(NodeVector poNodeVector, Component poComponent)
        {
            Node oTempNode;
            Component oTempParent;

            int iPos = 0;
            int iMin = 0;
            int iMax = 0;
            int iGroupCount = 0;
            string sTempName = "";
            string sOutput = "";
            string sBuild;

            int i = 1;

            oTempParent = poNodeVector.ParentComponent;

            System.Collections.ArrayList osMatchedNodes = new System.Collections.ArrayList(poNodeVector.Size);

            // Every node's net must have a critical node for poComponent; Debug.Fail reports the
            // case where none is found.
            foreach (Node oWalk in poNodeVector.Nodes)
            {
                oTempNode = oWalk.Net.SelectCriticalNode(poComponent);
                if (oTempNode == null)
                    Debug.Fail("Verilog error in structure of " + oWalk.HirarchicalName + " because no critical node found to connect port.");

                osMatchedNodes.Add(oTempNode);
            }

            i = 0;

            iGroupCount = 0;

            // iPos holds the first position of the current run, iMin the last position reached so
            // far, and iMax the top position of that run's vector. A run continues only while the
            // next node is at position iMin + 1 in the same vector.
            foreach (Node oWalk in osMatchedNodes)
            {
                if (i == 0)
                {
                    iPos = oWalk.Position;
                    iMin = iPos;
                    iMax = oWalk.ParentNodeVector.Size - 1;
                    sTempName = oWalk.ParentNodeVector.Name;
                }
                else if (iMin + 1 == oWalk.Position & oWalk.ParentNodeVector.Name == sTempName)
                {
                    iMin++;
                }
                else
                {
                    sBuild = sTempName;
                    // The bare name is used only when the run starts at 0 and ends at the vector's
                    // top bit. A single-bit run gives "name[n]", and any other run gives
                    // "name[last:first]".
                    if (iPos != 0 | iMin != iMax)
                    {
                        if (iPos == iMin)
                            sBuild = sBuild + "[" + iPos.ToString() + "]";
                        else
                            sBuild = sBuild + "[" + iMin.ToString() + ":" + iPos.ToString() + "]";
                    }
                    iPos = oWalk.Position;
                    iMin = iPos;
                    iMax = oWalk.ParentNodeVector.Size - 1;
                    sTempName = oWalk.ParentNodeVector.Name;

                    // The first run closes the brace, and each later run is put in front with a
                    // comma.
                    if (iGroupCount == 0)
                        sOutput = sBuild + "}";
                    else
                        sOutput = sBuild + "," + sOutput;

                    iGroupCount++;
                }
                i++;
            }

            // The last open run is flushed here in the same way, so the result always holds at
            // least one group and is always wrapped in braces, for example "{A}" for a whole
            // vector.
            sBuild = sTempName;
            if ((iPos != 0) | (iMin != iMax))
            {
                if (iPos == iMin)
                    sBuild = sBuild + "[" + iPos.ToString() + "]";
                else
                    sBuild = sBuild + "[" + iMin.ToString() + ":" + iPos.ToString() + "]";
            }

            if (iGroupCount == 0)
                sOutput = sBuild + "}";
            else
                sOutput = sBuild + "," + sOutput;

            return ("{" + sOutput);
        }

        public void WriteVerilogNetDeclarations()
        {
            // Each redundant vector is driven by an assign from the concatenation of its critical
            // nodes within this component, indented three levels.
            foreach (NodeVector o in oComponent.RedundantNodeVectors)
            {
                WriteVerilogText("assign " + o.Name + " = " + VerilogNodeVectorCriticalPortMap(o, oComponent) + ";", 3);
            }
        }

        public void VerilogTraceLog(string psLogEntry)
        {
            VerilogTraceLog(psLogEntry, null, null);
        }

        public void VerilogTraceLog(string psLogEntry, NodeVector poNodeVector)
        {
            VerilogTraceLog(psLogEntry, poNodeVector, null);
        }

        public void VerilogTraceLog(string psLogEntry, Node poNode)
        {
            VerilogTraceLog(psLogEntry, null, poNode);
        }

        public void VerilogTraceLog(string psLogEntry, NodeVector poNodeVector, Node poNode)
        {
        }

        public string FileName { get { return oComponent.RapidHardware.Settings.OutputPath + VerilogModuleName + VERILOG_EXTENTION; } }

        /// <summary>
        /// Visits children before adding this module, so every module name comes after the names of
        /// the modules it instantiates. Contains drops repeats, which keeps a shared module at its
        /// first place. Example: Top with children A and B that both contain C yields C, A, B, Top.
        /// Null names are left out.
        /// </summary>
        internal void RecurseDependencyList(ref List<string> slDependencyList)
        {
            // put all the depenedancies first
            foreach (Component o in oComponent.Components.Values)
            {
                o.ComponentVerilog.RecurseDependencyList(ref slDependencyList);
            }

            //then add this in
            if (!slDependencyList.Contains(VerilogModuleName) && (VerilogModuleName != null))
                slDependencyList.Add(VerilogModuleName);
        }
        /// <summary>
        /// Starts a fresh list on each call.
        /// </summary>
        public List<string> GetDependencyList()
        {
            List<string> slDependencyList = new List<string>();
            RecurseDependencyList(ref slDependencyList);
            return slDependencyList;
        }
    }
}
