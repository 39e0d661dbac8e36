/*
 * Generates a Verilog testbench module that declares wires for the top-level component's ports,
 * signal views and signal sources, then instantiates that component. WriteToVerilog fixes the call
 * order: OpenVerilogFile chooses the module name and opens the writer, the header, interface,
 * instance and footer writers append lines to it, and CloseVerilogFile closes it and may register
 * the file with the XST script. Every output line goes through WriteVerilogText, which needs
 * oTextWriter to be open. VerilogNodeVectorCriticalPortMap is a separate helper that builds a
 * Verilog concatenation from the critical nodes of a node vector.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace RapidHDL
{
    public class TestBenchVerilog
    {

        private const string VERILOG_EXTENTION = ".v";

        private HardwareScript oHardwareScript;
        private TopLevelComponent oTopLevel;
        private RapidHardware RapidHardware;
        private TextWriter oTextWriter;

        public string VerilogModuleName;
        public string VerilogText;

        public TestBenchVerilog(TopLevelComponent poTopLevel, HardwareScript poHardwareScript)
        {
            oTopLevel = poTopLevel;
            oHardwareScript = poHardwareScript;
            // For example, a script named "alu" gives the module name "alu_testbench".
            VerilogModuleName = oHardwareScript.Name + "_testbench";
            RapidHardware = poTopLevel.RapidHardware;
        }

        private void WriteVerilogHeader()
        {
            string lsText = "module " + VerilogModuleName + ";";
            WriteVerilogText(lsText);
            WriteVerilogSkip();
        }

        private void WriteVerilogFooter()
        {
            WriteVerilogSkip();
            WriteVerilogText("endmodule");
        }

        private string SafeVerilogName(string psName)
        {
            // Verilog identifiers cannot contain dots, so "a.b" becomes "a_b".
            return psName.Replace(".", "_");
        }

        private string WireName(string psName)
        {
            return SafeVerilogName(psName);
        }

        private string WireName(string psName, int piBit)
        {
            return WireName(psName) + "[" + piBit.ToString() + "]";
        }

        private string WireName(string psName, int piStart, int piEnd)
        {
            // Equal bounds produce a single-bit select, e.g. "x[3]" rather than "x[3:3]".
            if (piStart == piEnd) return WireName(psName, piStart);
            return WireName(psName) + "[" + piStart.ToString() + ":" + piEnd.ToString() + "]";
        }

        private string WireName(string psName, NodeVector poNodeVector)
        {
            // A one-node vector is declared as a scalar; an eight-node vector gives "name[7:0]".
            if (poNodeVector.Nodes.Count == 1) return WireName(psName);
            else return WireName(psName, poNodeVector.Nodes.Count - 1, 0);
        }

        private void WriteVerilogInterface()
        {
            WriteVerilogSkip();
            WriteVerilogComment("Input Ports");
            foreach (NodeVector lnv in oTopLevel.InputNodeVectors)
            {
                // Ports get an I_ or O_ prefix so their wire names stay apart from signal view and
                // source names. These prefixed names are the ones WriteVerilogComponentDeclaration
                // connects to.
                WriteVerilogText("wire " + WireName("I_" + lnv.Name, lnv) + ";");
            }

            WriteVerilogSkip();
            WriteVerilogComment("Output Ports");
            foreach (NodeVector lnv in oTopLevel.OutputNodeVectors)
            {
                WriteVerilogText("wire " + WireName("O_" + lnv.Name, lnv) + ";");
            }

            WriteVerilogSkip();
            WriteVerilogComment("Signal Views");
            foreach (SignalView lnv in RapidHardware.SystemInterface.SignalViews.Values)
            {
                WriteVerilogText("wire " + WireName(lnv.Name, lnv.DataView) + ";");
            }

            WriteVerilogSkip();
            WriteVerilogComment("Signal Sources");
            foreach (SignalSource lnv in RapidHardware.SystemInterface.SignalSources.Values)
            {
                WriteVerilogText("wire " + WireName(lnv.Name, lnv.DataOut) + ";");
            }

            WriteVerilogSkip();
        }

        public bool WriteToVerilog()
        {
            VerilogText = "";
            OpenVerilogFile();
            WriteVerilogHeader();
            WriteVerilogInterface();
            WriteVerilogComponentDeclaration();
            WriteVerilogFooter();
            CloseVerilogFile();
            return true;
        }

        public void OpenVerilogFile()
        {
            // Each time the file name already exists in the temp folder, the counter value is
            // appended to the current name. For example, "t_testbench" becomes "t_testbench2",
            // then "t_testbench23". The header, written after this call, uses the final name.
            string lsFilePath = RapidHardware.Settings.OutputPath + "temp\\";
            int counter = 1;
            lsFilePath = RapidHardware.Settings.OutputPath + "temp\\";
            while (TextFile.FileExists(lsFilePath, VerilogModuleName + VERILOG_EXTENTION))
            {
                counter++;
                VerilogModuleName += counter.ToString();
            }
            oTextWriter = TextFile.OpenFileReWrite(lsFilePath, VerilogModuleName + VERILOG_EXTENTION);
        }

        public void CloseVerilogFile()
        {
            string lsModuleName;
            int liNameSuffix = 0;
            string lsPath = RapidHardware.Settings.OutputPath + "temp\\";
            // The writer must be closed before files are compared or deleted.
            oTextWriter.Close();

            bool exists = false;
            lsModuleName = VerilogModuleName;
            while (TextFile.FileExists(lsPath, lsModuleName + VERILOG_EXTENTION) & lsModuleName != VerilogModuleName)
            {
                if (TextFile.CheckFilesMatch(lsPath, lsModuleName + VERILOG_EXTENTION, VerilogModuleName + VERILOG_EXTENTION, 2))
                {
                    TextFile.DeleteFile(lsPath, VerilogModuleName + VERILOG_EXTENTION);
                    VerilogModuleName = lsModuleName;
                    exists = true;
                }
                else
                {
                    liNameSuffix++;
                    lsModuleName = VerilogModuleName + liNameSuffix.ToString();
                }
            }

            // The file is added to the XST script only when it was not matched to an existing
            // file.
            if (!exists)
            {
                XilinxTools.AddXSTScript(VerilogModuleName + VERILOG_EXTENTION);
            }
        }

        public void WriteVerilogSkip()
        {
            WriteVerilogText("", 0);
        }

        public void WriteVerilogComment(string psHeading)
        {
            // This overload writes a heading-style comment with blank lines around it, not a plain
            // single-line comment.
            WriteVerilogHeadingComment(psHeading, 0);
        }

        public void WriteVerilogComment(string psHeading, Int32 piIndent)
        {
            WriteVerilogText("// " + psHeading, piIndent);
        }

        public void WriteVerilogHeadingComment(string psHeading)
        {
            WriteVerilogHeadingComment(psHeading, 0);
        }

        public void WriteVerilogHeadingComment(string psHeading, Int32 piIndent)
        {
            WriteVerilogSkip();
            WriteVerilogText("//" + Utility.StringRepeat("*", 5) + "  " + psHeading + "  " + Utility.StringRepeat("*", 5), piIndent);
            WriteVerilogSkip();
        }

        public void WriteVerilogText(string psText)
        {
            WriteVerilogText(psText, 0);
        }

        public void WriteVerilogText(string psText, int piIndent)
        {
            string lsIndent = "";
            // Each indent level is three spaces, so level 2 prefixes six spaces.
            if (piIndent > 0) lsIndent = Utility.StringRepeat(" ", 3 * piIndent);
            oTextWriter.WriteLine(lsIndent + psText);
        }

        protected void WriteVerilogComponentDeclaration()
        {
            int liCount;
            int liMod;
            string lsComma = "";
            string lsNodeName = "";

            // The component is instantiated by module name with the top level's name as the
            // instance name. Ports are connected by name, and the port name keeps its original
            // spelling while the wire uses the dot-free prefixed name.
            WriteVerilogText(oTopLevel.ComponentVerilog.VerilogModuleName + " " + oTopLevel.Name + " (");
            liCount = 0;
            // liMod is the total port count, so only the last connection across both loops gets no
            // comma. With two inputs and one output, commas follow the first two lines only.
            liMod = oTopLevel.InputNodeVectors.Count + oTopLevel.OutputNodeVectors.Count;
            foreach (NodeVector lnv in oTopLevel.InputNodeVectors)
            {
                liCount++;
                if (liCount < liMod) lsComma = ",";
                else lsComma = "";
                lsNodeName = SafeVerilogName("I_" + lnv.Name);
                WriteVerilogText("." + lnv.Name + "(" + lsNodeName + ")" + lsComma, 2);
            }
            foreach (NodeVector lnv in oTopLevel.OutputNodeVectors)
            {
                liCount++;
                if (liCount < liMod) lsComma = ",";
                else lsComma = "";
                lsNodeName = SafeVerilogName("O_" + lnv.Name);
                WriteVerilogText("." + lnv.Name + "(" + lsNodeName + ")" + lsComma, 2);
            }

            WriteVerilogText(");", 1);
        }

        public string VerilogNodeVectorCriticalPortMap(NodeVector poNodeVector, Component poComponent)
        {
            Node loCriticalNode;
            Component lcParentComponent;
            int liStart = 0;
            int liEnd = 0;
            int liFirstStart = 0;
            int liFirstEnd = 0;
            string lsVectorName = "";
            string lsNameRef = "";
            string lsReturnVal = "";
            int i = 1;

            lcParentComponent = poNodeVector.ParentComponent;
            ArrayList laNodes = new ArrayList(poNodeVector.Size);
            foreach (Node lon in poNodeVector.Nodes)
            {
                // For each node, the node chosen from its net for poComponent is the one
                // referenced in the port map. Debug.Fail only reports in debug builds, and
                // processing continues.
                loCriticalNode = lon.Net.SelectCriticalNode(poComponent);
                if (loCriticalNode == null)
                    Debug.Fail("Verilog error in structure of " + lon.HirarchicalName + " because no critical node found to connect port.");
                laNodes.Add(loCriticalNode);
            }
            i = 0;
            int liCount = 0;
            // Consecutive nodes with rising positions in the same parent vector are merged into
            // one run. Each finished run is prepended, so the last run appears leftmost, as
            // Verilog concatenations list the most significant part first. A run covering a whole
            // vector, from 0 to Size-1, is written as the bare name.
            foreach (Node lon in laNodes)
            {
                if (i == 0)
                {
                    liStart = lon.Position;
                    liEnd = liStart;
                    liFirstEnd = lon.ParentNodeVector.Size - 1;
                    lsVectorName = lon.ParentNodeVector.Name;
                }
                else if ((liEnd + 1 != lon.Position) || (lon.ParentNodeVector.Name != lsVectorName))
                {
                    lsNameRef = lsVectorName;
                    if (liStart != 0 || liEnd != liFirstEnd)
                    {
                        if (liStart == liEnd) lsNameRef += ("[" + liStart.ToString() + "]");
                        else lsNameRef += ("[" + liEnd.ToString() + ":" + liStart.ToString() + "]");
                    }
                    liStart = lon.Position;
                    liEnd = liStart;
                    liFirstEnd = lon.ParentNodeVector.Size - 1;
                    lsVectorName = lon.ParentNodeVector.Name;

                    if (liCount == 0) lsReturnVal = lsNameRef + "}";
                    else lsReturnVal = lsNameRef + "," + lsReturnVal;
                    liCount++;
                }
                else liEnd++;
                i++;
            }

            lsNameRef = lsVectorName;
            if (liStart != 0 || liEnd != liFirstEnd)
            {
                if (liStart == liEnd) lsNameRef += ("[" + liStart.ToString() + "]");
                else lsNameRef += ("[" + liEnd.ToString() + ":" + liStart.ToString() + "]");
            }
            if (liCount == 0) lsReturnVal = lsNameRef + "}";
            else lsReturnVal = lsNameRef + "," + lsReturnVal;

            // Example: nodes mapping to positions 0-3 of a four-bit A, then position 5 of B, give
            // "A}" and then "B[5],A}". The method returns "{B[5],A}".
            return "{" + lsReturnVal;
        }

        public void AssignSources()
        {

        }

        public void AssignSource(SignalSource poSource)
        {

        }

        public void AssignMatchingNodeVectors(string psNameA, NodeVector pnvA, string psNameB, NodeVector pnvB)
        {
            // Maps each index in A to the index in B whose net contains A's node.
            // SortedDictionary.Add throws if one node of A matches two nodes of B.
            SortedDictionary<int, int> laAssign = new SortedDictionary<int, int>();

            for (int i = 0; i < pnvA.Nodes.Count; i++)
            {
                Node lrnA = ((Node)(pnvA.Nodes[i]));
                for (int j = 0; j < pnvB.Nodes.Count; j++)
                {
                    Node lrnB = ((Node)(pnvB.Nodes[j]));
                    if (lrnB.Net.ContainsNode(lrnA)) laAssign.Add(i, j);
                }
            }

            if (laAssign.Count == 0) return;

            bool lbRun = false;
            int liPrev = -1;
            int liRemap = -1;
            int liStartA = 0;
            int liEndA = 0;
            int liStartB = 0;
            int liEndB = 0;
            // Keys come out in ascending A order, so runs of consecutive A indices can be found in
            // a single pass.
            foreach (int li in laAssign.Keys)
            {
                int liRemapped = laAssign[li];
                if (liPrev == -1)
                {
                    liStartA = li;
                    liEndA = li;
                    liStartB = liRemapped;
                    liEndB = liRemapped;
                    liPrev = li;
                    liRemap = liRemapped;
                }
                else if (li != liPrev + 1)
                {

                }

            }

        }

        private void WriteVerilogAssignment(string psNameA, string psNameB, int piStartA, int piEndA, int piStartB, int piEndB, NodeVector pnvA, NodeVector pnvB)
        {
            string lsAssign = "";
            // A single whole-name assign is built only when both vectors have the same node count,
            // the ranges start at the same index, and A's span equals that count.
            if ((pnvA.Nodes.Count == pnvB.Nodes.Count) && (piStartA == piStartB) && (System.Math.Abs(piEndA - piStartA) == pnvA.Nodes.Count))
            {
                lsAssign = "assign " + psNameA + " = " + psNameB + ";";
            }
        }
    }
}
