/*
 * Builds and maintains a WinForms tree showing a RapidHardware design: a folder of signal sources,
 * a folder of signal views, one branch per component in the hierarchy, and the Xilinx log files.
 * The constructor derives image indexes from a caller-supplied start, creates the folder nodes
 * under the given root and registers with the display manager; UnregisterTreeView removes that
 * registration. ReloadTree rebuilds every branch from the hardware. RefreshTree only rewrites the
 * text of source and view nodes that already exist, so a ReloadTree must come first. Each node's
 * Tag holds the object it shows, and the selection helpers tell node kinds apart mostly by image
 * index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace RapidHDL
{
    public class HardwareTreeVeiw
    {
        /// <summary>
        /// Caller-supplied node that holds the folders and the top component branch; ReloadTree
        /// also uses its TreeView to batch updates and to sort.
        /// </summary>
        public TreeNode Root;
        public TreeNode SignalSources;
        public TreeNode SignalViews;
        public TreeNode Hardware;
        public TreeNode Logs;
        
        private TreeView tvTree;
        
        /// <summary>
        /// Offset into the TreeView's image list where this view's twelve images begin; every iImg
        /// field is derived from it.
        /// </summary>
        private int iStartImageIndex;
        private RapidHardware oRapidHardware;

        private int iImgSources;
        private int iImgSource;
        private int iImgViews;
        private int iImgView;
        private int iImgHardware;
        private int iImgComponent;
        private int iImgNVSource;
        private int iImgNVSink;
        private int iImgNVPassthrough;
        private int iImgNVSources;
        private int iImgComponentSignals;
        private int iImgComponentChildren;
        private int iImgVerilog;
        private int iImgLog;

        public HardwareTreeVeiw(RapidHardware poRapidHardware, TreeView ptvTree, TreeNode ptvRoot, int piStartImageIndex)
        {
            tvTree = ptvTree;
            iStartImageIndex = piStartImageIndex;
            oRapidHardware = poRapidHardware;
            Root = ptvRoot;

            // iImgSources and iImgViews get the same index, so both folders look alike and
            // GetSelectedHardwareType tells them apart by node identity.
            iImgSources = piStartImageIndex;
            iImgSource = piStartImageIndex + 1;
            iImgViews = piStartImageIndex;
            iImgView = piStartImageIndex + 2;
            iImgHardware = piStartImageIndex + 3;
            iImgComponent = piStartImageIndex + 4;
            iImgNVSource = piStartImageIndex + 5;
            iImgNVSink = piStartImageIndex + 6;
            iImgNVPassthrough = piStartImageIndex + 7;
            iImgComponentChildren = piStartImageIndex + 8;
            iImgComponentSignals = piStartImageIndex + 9;
            iImgVerilog = piStartImageIndex + 10;
            iImgLog = piStartImageIndex + 11;

            SignalSources = new TreeNode("Signal Sources", iImgSources, iImgSources);
            SignalViews = new TreeNode("Signal Views", iImgViews, iImgViews);
            Hardware = new TreeNode("Hardware", iImgHardware, iImgHardware);
            Logs = new TreeNode("Xilinx Logs",iImgLog,iImgLog);

            // None of the folders added to Root has a Tag, so the Component check in ReloadTree
            // leaves them in place.
            Root.Nodes.Add(SignalSources);
            Root.Nodes.Add(SignalViews);
            Root.Nodes.Add(Logs);

            Hardware.Tag = oRapidHardware;

            oRapidHardware.DisplayManager.RegisterTreeView(this);
        }

        public void ReloadTree()
        {
            // BeginUpdate holds off repainting until the matching EndUpdate, so clearing and
            // refilling many nodes is drawn once.
            Root.TreeView.BeginUpdate();

            this.SignalSources.Nodes.Clear();
            TreeNode oNode;
            String sSource;

            foreach (SignalSource oSignalSource in oRapidHardware.SystemInterface.SignalSources.Values)
            {
                sSource = SourceNodeText(oSignalSource);
                // Hidden sources get no node, so RefreshTree never updates them.
                if (!oSignalSource.Hidden)
                {
                    oNode = new TreeNode(sSource, iImgSource, iImgSource);
                    oNode.Tag = oSignalSource;
                    this.SignalSources.Nodes.Add(oNode);
                }
            }

            this.SignalViews.Nodes.Clear();

            foreach (SignalView oSignalView in oRapidHardware.SystemInterface.SignalViews.Values)
            {
                sSource = ViewNodeText(oSignalView);
                if (!oSignalView.Hidden)
                {
                    oNode = new TreeNode(sSource, iImgView, iImgView);
                    oNode.Tag = oSignalView;
                    this.SignalViews.Nodes.Add(oNode);
                }
            }

            // the component tree of an earlier load is replaced, not added to
            for (int i = Root.Nodes.Count - 1; i >= 0; i--)
                if (Root.Nodes[i].Tag is Component)
                    Root.Nodes.RemoveAt(i);
            // The removal loop above runs from the last index down so that deleting a node does
            // not shift the nodes still to be checked.
            RecurseComponentTree(oRapidHardware.Structure.TopLevelComponent, Root);


            this.Logs.Nodes.Clear();
            // Each log node shows the bare file name, and its Tag holds the full path joined with
            // the output path.
            String[] sLogs = XilinxTools.LogFileNames(oRapidHardware.Settings.TopComponentName);
            String sFile;
            foreach(String sLog in sLogs)
            {
                sFile = TextFile.BuildFileName(oRapidHardware.Settings.OutputPath,sLog);
                oNode = new TreeNode(sLog,iImgLog,iImgLog);
                oNode.Tag = sFile;
                this.Logs.Nodes.Add(oNode);
            }

            // Sort orders every level by node text, so the folders and the component branch under
            // Root end up alphabetical rather than in insertion order.
            Root.TreeView.Sort();

            Root.TreeView.EndUpdate();
        }

        /// <summary>
        /// The casts hold because ReloadTree puts only SignalSource or SignalView Tags under these
        /// folders. Sources or views added to the hardware since the last reload appear only after
        /// another ReloadTree.
        /// </summary>
        public void RefreshTree()
        {
            Root.TreeView.BeginUpdate();

            SignalSource oSignalSource;
            SignalView oSignalView;

            foreach (TreeNode oNode in SignalSources.Nodes)
            {
                oSignalSource = (SignalSource)oNode.Tag;
                oNode.Text = SourceNodeText(oSignalSource);
            }

            foreach (TreeNode oNode in SignalViews.Nodes)
            {
                oSignalView = (SignalView)oNode.Tag;
                oNode.Text = ViewNodeText(oSignalView);
            }

            Root.TreeView.EndUpdate();
        }

        /// <summary>
        /// Label is the name, a padded bar, then the value in the chosen format, e.g. name "count"
        /// with formatted value "3" gives "count    |     3".
        /// </summary>
        private String SourceNodeText(SignalSource poSignalSource)
        {
            return poSignalSource.Name + "    |     " + poSignalSource.FormattedValue;
        }

        private String ViewNodeText(SignalView poSignalView)
        {
            return poSignalView.Name + "    |     " + poSignalView.FormattedValue;
        }

        /// <summary>
        /// Returns the Tag only for single source or view nodes, found by image index; folders,
        /// components and logs give null.
        /// </summary>
        public Object GetSelectedObject(TreeNode ptnNode)
        {
              if (ptnNode.ImageIndex == iImgSource)
                  return (SignalSource)ptnNode.Tag;

              if (ptnNode.ImageIndex == iImgView)
                  return (SignalView)ptnNode.Tag;

              return null;
        }

        /// <summary>
        /// Checks run in order and the first match wins. Root is matched by identity only if its
        /// image index fits none of the earlier checks. The Logs folder shares the log image with
        /// its file nodes and falls through to Unknown.
        /// </summary>
        public SelectedHardwareType GetSelectedHardwareType(TreeNode ptnNode)
        {
            if (iImgComponent == ptnNode.ImageIndex)
                return SelectedHardwareType.Component;
            if (ptnNode.ImageIndex == iImgHardware)
                return SelectedHardwareType.TopHardware;
            if (ptnNode.ImageIndex == iImgNVPassthrough)
                return SelectedHardwareType.NVPassthrough;
            if (ptnNode.ImageIndex == iImgNVSink)
                return SelectedHardwareType.NVSink;
            if (ptnNode.ImageIndex == iImgNVSource)
                return SelectedHardwareType.NVSource;
            if (ptnNode.ImageIndex == iImgSources)
                if (ptnNode == SignalSources)
                    return SelectedHardwareType.Sources;
                else
                    return SelectedHardwareType.Views;
            if (ptnNode.ImageIndex == iImgView)
                return SelectedHardwareType.View;
            if (ptnNode.ImageIndex == iImgSource)
                return SelectedHardwareType.Source;
            if (ptnNode.ImageIndex == iImgVerilog)
                return SelectedHardwareType.Verilog;
            if (ptnNode == Root)
                return SelectedHardwareType.Root;
            if (ptnNode.ImageIndex == iImgLog)
                if (ptnNode != Logs)
                    return SelectedHardwareType.Log;

            return SelectedHardwareType.Unknown;
        }

        /// <summary>
        /// Adds a node for poComponent, then recurses depth-first into each child under a
        /// "Components" folder. A Verilog node appears only when the module name is non-null and
        /// not blank. Signal entries show name and width, e.g. "data {8}". Folders get a count
        /// suffix such as "Signals {3}" and are removed again when empty.
        /// </summary>
        private void RecurseComponentTree(Component poComponent, TreeNode ptnParentNode)
        {
            TreeNode oVerilogNode;
            TreeNode oComponentNode = new TreeNode(poComponent.ToString(), iImgComponent, iImgComponent);
            oComponentNode.Tag = poComponent;
            ptnParentNode.Nodes.Add(oComponentNode);

            if (poComponent.ComponentVerilog.VerilogModuleName != null)
            {
                if (poComponent.ComponentVerilog.VerilogModuleName.Trim() != "")
                {
                    oVerilogNode = new TreeNode(poComponent.ComponentVerilog.VerilogModuleName, iImgVerilog, iImgVerilog);
                    oVerilogNode.Tag = poComponent.ComponentVerilog;
                    oComponentNode.Nodes.Add(oVerilogNode);
                }
            }

            TreeNode oSignalsNode = new TreeNode("Signals", iImgComponentSignals, iImgComponentSignals);
            oComponentNode.Nodes.Add(oSignalsNode);

            TreeNode oChildrenNode = new TreeNode("Components", iImgComponentChildren, iImgComponentChildren);
            oComponentNode.Nodes.Add(oChildrenNode);

            int iSignals = 0;
            TreeNode oNode;

            // Sources, sinks and passthroughs share the Signals folder; their separate images let
            // GetSelectedHardwareType map them to NVSource, NVSink and NVPassthrough.
            foreach(NodeVector oNodeVector in poComponent.SourceNodeVectors.Values)
            {
                oNode = new TreeNode(oNodeVector.Name + " {" + oNodeVector.Size.ToString() + "}", iImgNVSource, iImgNVSource);
                oNode.Tag = oNodeVector;
                oSignalsNode.Nodes.Add(oNode);
                iSignals++;
            }

            foreach (NodeVector oNodeVector in poComponent.SinkNodeVectors.Values)
            {
                oNode = new TreeNode(oNodeVector.Name + " {" + oNodeVector.Size.ToString() + "}", iImgNVSink, iImgNVSink);
                oNode.Tag = oNodeVector;
                oSignalsNode.Nodes.Add(oNode);
                iSignals++;
            }

            foreach (NodeVector oNodeVector in poComponent.PassthroughNodeVectors.Values)
            {
                oNode = new TreeNode(oNodeVector.Name + " {" + oNodeVector.Size.ToString() + "}", iImgNVPassthrough, iImgNVPassthrough);
                oNode.Tag = oNodeVector;
                oSignalsNode.Nodes.Add(oNode);
                iSignals++;
            }

            int iChildren = 0;

            foreach (Component oComponent in poComponent.Components.Values)
            {
                RecurseComponentTree(oComponent, oChildrenNode);
                iChildren++;
            }

            if (iSignals > 0)
            {
                oSignalsNode.Text += " {" + iSignals.ToString() + "}";
            }
            else
            {
                oComponentNode.Nodes.Remove(oSignalsNode);
            }

            if (iChildren > 0)
            {
                oChildrenNode.Text += " {" + iChildren.ToString() + "}";
            }
            else
            {
                oComponentNode.Nodes.Remove(oChildrenNode);
            }

        }

        public void ExpandSignalView()
        {
            SignalViews.ExpandAll();
        }


        public void UnregisterTreeView()
        {
            oRapidHardware.DisplayManager.UnregisterTreeView(this);
        }

    }
}
