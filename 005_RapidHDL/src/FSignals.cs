/*
 * Shows a built hardware design: a tree of hardware nodes with a property grid, a clock panel with
 * up to three action buttons on top, and a lower pane that holds either a text viewer (transcript,
 * Verilog or log) or a micro-trace view. The form is created and then Initialize must be called
 * with the RapidHardware before it is used, because every handler below reads fields that only
 * Initialize sets. Selecting a tree node routes the node's Tag to the property grid and, for
 * Verilog or log nodes, into the text viewer. The transcript is refreshed by the timer and after
 * each clock update, but only while the Transcript box is checked.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Resources;


namespace RapidHDL
{
	public partial class FSignals : System.Windows.Forms.Form
	{
        private HardwareTreeVeiw oHardwareTreeView;
        private RapidHardware oRapidHardware;
        private MicroTraceData oMicroTraceData;
        private System.Windows.Forms.TreeView tvHardware;
        private System.Windows.Forms.PropertyGrid pgView;
        private ChipClock ctlChip;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
		private System.Windows.Forms.ImageList imgList;
        private TextViewer ctlTextView;
        private System.Windows.Forms.CheckBox cbTranscript;
		private System.Windows.Forms.Timer tmrTranscript;
        private MicroTrace ctlTrace;
        private System.Windows.Forms.CheckBox cbTrace;
        private System.Windows.Forms.Button cmdCopy;
        private System.Windows.Forms.Button cmd3;
        private System.Windows.Forms.Button cmd2;
        private System.Windows.Forms.Button cmd1;
        private System.Windows.Forms.Button cmdDock;

        public FSignals()
        {
            InitializeComponent();

        }

    /// <summary>
    /// Order matters: the trace control is attached to the clock panel before it receives the
    /// hardware, and the tree must exist before it is expanded. RAM is loaded last, after all views
    /// are wired.
    /// </summary>
    public void Initialize(RapidHardware poRapidHardware)
    {
      oRapidHardware = poRapidHardware;
      ctlChip.AttachMicroTrace(ctlTrace);
      ctlChip.RapidHardware = poRapidHardware;

      tvHardware.ImageList = imgList;

      TreeNode tn = tvHardware.Nodes.Add("Root", "Root", 22);

      // Nodes[0] is the Root node added just above, because the designer puts no nodes in the
      // tree, so the whole hardware tree hangs under Root.
      oHardwareTreeView = new HardwareTreeVeiw(oRapidHardware, tvHardware, tvHardware.Nodes[0], 23);
      oHardwareTreeView.ReloadTree();
      tn.Expand();
      oHardwareTreeView.ExpandSignalView();

      oMicroTraceData = oRapidHardware.GetMicroTraceData();
      // When the micro-trace data is not valid, the clock panel gets no IR or PC view and the
      // trace control gets no program text.
      if (oMicroTraceData.IsValid)
      {
        ctlChip.AttachMicro(oMicroTraceData.IRView, oMicroTraceData.PCView);
        ctlTrace.SetProgramData(oMicroTraceData.ProgramText, oMicroTraceData.AddressToLine, oMicroTraceData.Breakpoints, oMicroTraceData.OpCodes);
      }

      ActionCaptions();

      // The test interface is positioned at the hidden Dock button. Adding it to Panel1 after the
      // form's Controls moves it there, since a WinForms control has one parent. BringToFront
      // keeps it above the clock panel, which fills Panel1.
      UCTestInterface loInterface = oRapidHardware.GetTestInterface();
      if (loInterface != null)
      {
        loInterface.Location = new Point(cmdDock.Left, cmdDock.Top);
        Controls.Add(loInterface);
        loInterface.SetRapidHardware(oRapidHardware);

        loInterface.Visible = true;
        splitContainer3.Panel1.Controls.Add(loInterface);
        loInterface.BringToFront();

      }

      oRapidHardware.LoadRAM();



    }

    private void FSignals_Load(object sender, System.EventArgs e)
		{

		}

		private void tvHardware_AfterSelect(object sender, TreeViewEventArgs e)
		{
      SelectHardwareNode(tvHardware.SelectedNode);
		}

		private void ctlChip_Load(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// The tick handler ignores its arguments, so nulls are passed to refresh the transcript
		/// right after each clock update.
		/// </summary>
		private void ctlChip_Updated()
		{
			tmrTranscript_Tick(null, null);
		}


		/// <summary>
		/// Node types without text content only go to the property grid. Any type not listed sets
		/// bOK false, and the grid keeps its previous object.
		/// </summary>
		private void SelectHardwareNode(TreeNode ptnNode)
		{
			bool bOK = true;
			SelectedHardwareType lsht = oHardwareTreeView.GetSelectedHardwareType(ptnNode);
			object o = ptnNode.Tag;

    	switch (lsht)
      {
      	case SelectedHardwareType.Component:
        case SelectedHardwareType.Root:
        case SelectedHardwareType.NVPassthrough:
        case SelectedHardwareType.NVSink:
        case SelectedHardwareType.NVSource:
        case SelectedHardwareType.TopHardware:
        case SelectedHardwareType.View:
        case SelectedHardwareType.Source:
        	break;

        case SelectedHardwareType.Verilog:
          // cbTrace is cleared first because its handler turns Transcript back on; clearing
          // Transcript afterwards keeps the timer from overwriting the loaded Verilog with the
          // transcript.
          cbTrace.Checked = false;
          cbTranscript.Checked = false;
          ctlTextView.LoadVerilog((ComponentVerilog)o);
        break;

        case SelectedHardwareType.Log:
          string ls = (string)o;
          cbTrace.Checked = false;
          cbTranscript.Checked = false;
          ctlTextView.LoadLogFile(ls);
        break;

        default:
        	bOK = false;
        	break;
    	}

    	if (bOK)
    	{
    		pgView.SelectedObject = o;
    	}
    	

		}

	  private void tmrTranscript_Tick(object sender, System.EventArgs e)
    {

      if (cbTranscript.Checked)
      {
        // The transcript is only reloaded when it reports a change, so an idle design does not
        // redraw the viewer on every tick.
        if (oRapidHardware.Transcript.Changed)
        {
          ctlTextView.ShowTranscript(oRapidHardware.Transcript.GetTranscript());
        }
      }

    }

    private void button1_Click(object sender, EventArgs e)
    {
      TestPCSDRAM.PCTest();

    }

    private void button2_Click(object sender, EventArgs e)
    {
      IOMemoryTest.TestMemory(1000000, 1000600);
      IOMemoryTest.TestMemory(2000000, 2500000);
      IOMemoryTest.TestMemory(200, 300);

      for (int i = 0; i < 30; i++)
      {
        int start = i * 1000000 + 100000;
        IOMemoryTest.TestMemory(start, start+100);
      }
      IOMemoryTest.TestMemory(4194300, 4194400);
      IOMemoryTest.TestMemory(4000000, 10000000);
      IOMemoryTest.TestMemory(200, 300);
    }

    /// <summary>
    /// Trace and Transcript exclude each other. The trace control was added to the panel before the
    /// text viewer, so when it is visible it sits on top and hides the viewer.
    /// </summary>
    private void cbTrace_CheckedChanged(object sender, EventArgs e)
    {
      cbTranscript.Checked = !cbTrace.Checked;
      if (cbTrace.Checked)
      {
        ctlTrace.Visible = true;
      }
      else
      {
        ctlTrace.Visible = false;
      }

    }

    private void cmdStartRAM_Click(object sender, EventArgs e)
    {

    }

    private void cmdCopy_Click(object sender, EventArgs e)
    {
      // Copies the whole transcript, whatever the viewer currently shows.
      Clipboard.SetDataObject(oRapidHardware.Transcript.GetTranscript());
    }

    /// <summary>
    /// Slots 1 to 3 take their captions from the hardware. An empty caption hides the button, so a
    /// design with no actions shows no buttons.
    /// </summary>
    private void ActionCaptions()
    {
      String ls;

      ls = oRapidHardware.GetActionCaption(1);
      cmd1.Text = ls;
      if (ls == "") cmd1.Visible = false;

      ls = oRapidHardware.GetActionCaption(2);
      cmd2.Text = ls;
      if (ls == "") cmd2.Visible = false;

      ls = oRapidHardware.GetActionCaption(3);
      cmd3.Text = ls;
      if (ls == "") cmd3.Visible = false;
    }

    private void cmd1_Click(object sender, EventArgs e)
    {
      // Each button passes its slot number, the same number used for its caption in
      // ActionCaptions.
      oRapidHardware.DoAction(1);
    }

    private void cmd2_Click(object sender, EventArgs e)
    {
      oRapidHardware.DoAction(2);
    }

    private void cmd3_Click(object sender, EventArgs e)
    {
      oRapidHardware.DoAction(3);
    }


    private void cmdDock_Click(object sender, EventArgs e)
    {

    }

    private void FSignals_FormClosing(object sender, FormClosingEventArgs e)
    {
      oHardwareTreeView.UnregisterTreeView();
    }






  }
}
