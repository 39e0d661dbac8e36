/*
 * Drives the workbench window in-process through its private controls. Get and Click reach form
 * fields by reflection, and Node finds a tree entry by folder and name. RunWorkbench hooks
 * Application.Idle while ShowWorkbench runs. Each visible form that has not been handled yet gets
 * the next action and is then closed, so a dialog followed by the main window takes two actions in
 * order. PausingShift, OneBench and TwoBench supply the designs. The tests cover stepping, a
 * script pausing and resuming, a failing check, tree edits, reloading, and the design selection
 * dialog.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// ShiftDesign with a script that pauses after clock 1, and its logs in the temp folder.
    /// </summary>
    class PausingShift : ShiftDesign
    {
        /// <summary>
        /// Read when GenerateHardwareScripts builds the script during start. A test can set it to
        /// "0011" before the window opens so that the clock-1 check fails.
        /// </summary>
        public string Expected = "1100";

        public override bool ConfigureSettings()
        {
            // The output path is set before the base settings run. The base method's result
            // decides whether configuration succeeds.
            Settings.OutputPath = AppDomain.CurrentDomain.BaseDirectory;
            return base.ConfigureSettings();
        }

        public override bool GenerateHardwareScripts()
        {
            // Drives d with 1100 at clock 1 and checks q1 there, then pauses at clock 1. The first
            // run stops at that pause, and the next run goes on to check q2 at clock 2.
            HardwareScript oScript = HardwareScripts.NewScript("shift");
            oScript.SignalOut(1, "d", "1100");
            oScript.SignalCheck(1, "q1", Expected);
            oScript.Pause(1);
            oScript.SignalCheck(2, "q2", "1100");
            return true;
        }
    }

    class OneBench : MasterWorkbench
    {
        public OneBench() { UseMasterSettings = false; }
        /// <summary>
        /// One design only. Tests reach it as oBench["default"].
        /// </summary>
        public override RapidHardware BuildRapidHardware() { return new PausingShift(); }
    }

    class TwoBench : MasterWorkbench
    {
        public TwoBench() { UseMasterSettings = false; }
        public override bool BuildRapidHardwares()
        {
            // Registering two designs makes the selection dialog list "first" and "second" in that
            // order.
            RegisterRapidHardware("first", new PausingShift());
            RegisterRapidHardware("second", new PausingShift());
            return true;
        }
    }

    public class GuiTests
    {
        internal static T Get<T>(object po, string ps)
        {
            // GetField with NonPublic | Instance finds only fields declared on the runtime type
            // itself, not private fields of base classes. A missing name gives null, so the
            // GetValue call throws.
            return (T)po.GetType().GetField(ps, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(po);
        }

        internal static void Click(object po, string ps)
        {
            Get<Button>(po, ps).PerformClick();
        }

        static string Pane(FSignals po)
        {
            return Get<TextViewer>(po, "ctlTextView").Text;
        }

        internal static TreeNode Node(FSignals po, string psFolder, string psName)
        {
            // Only the folders directly under the first root node are searched, plus their direct
            // children. Matching is by prefix because node text carries the value after the name,
            // so "q1" would also match a later "q10". Returns null when nothing matches.
            foreach (TreeNode oFolder in Get<TreeView>(po, "tvHardware").Nodes[0].Nodes)
                if (oFolder.Text == psFolder)
                    foreach (TreeNode oNode in oFolder.Nodes)
                        if (oNode.Text.StartsWith(psName)) return oNode;
            return null;
        }

        /// <summary>
        /// Shows the workbench; once the message loop is idle, each form of type T that opens gets
        /// the next action and is closed. Returns the actions' first failure.
        /// </summary>
        internal static void RunWorkbench(MasterWorkbench poBench, params Action<Form>[] paActs)
        {
            // Holds only the first exception from the actions. Later ones are dropped.
            Exception oError = null;
            int iNext = 0;
            EventHandler oIdle = delegate
            {
                foreach (Form oForm in Application.OpenForms)
                {
                    // Skips forms that are hidden, already tagged, or left over once every action
                    // has been used.
                    if (!oForm.Visible || oForm.Tag != null || iNext >= paActs.Length) continue;
                    // The form is tagged before its action runs, so a later idle pass cannot hand
                    // it a second action.
                    oForm.Tag = "done";
                    try { paActs[iNext++](oForm); }
                    catch (Exception e) { if (oError == null) oError = e; }
                    // An action may already have closed or disposed its form, as clicking OK or
                    // Cancel can.
                    if (!oForm.IsDisposed) oForm.Close();
                    // Handles at most one form per idle pass. The next form waits for the next
                    // time the loop goes idle.
                    return;
                }
            };
            Application.Idle += oIdle;
            try { poBench.ShowWorkbench(); }
            finally { Application.Idle -= oIdle; }
            if (oError != null) throw new Exception("in the window", oError);
            // Checks that every action found a form. For example, the selection test needs both
            // the dialog and the main window to open.
            Assert.Equal(paActs.Length, iNext);
        }

        [Fact]
        public void WorkbenchWindowStepsResetsAndRunsTheScriptToItsPauseThenOn()
        {
            RunWorkbench(new OneBench(), delegate (Form poForm)
            {
                FSignals oForm = (FSignals)poForm;
                ChipClock oChip = Get<ChipClock>(oForm, "ctlChip");
                Assert.Equal("Rapid Hardware", oForm.Text);
                Assert.EndsWith("STARTUP IO Test Complete", Pane(oForm).Trim());
                Assert.Equal("Status - OK", Get<Button>(oChip, "cmdStatus").Text);

                Get<NumericUpDown>(oChip, "txtCycles").Value = 3;
                Click(oChip, "cmdStep");
                // After a 3-cycle step, the label must show the clock counter. Because d is still
                // at its default, q1 reads 0000.
                Assert.Equal(oChip.RapidHardware.SystemInterface.SystemControl.ClockCycles().ToString(), Get<Label>(oChip, "lblClock").Text);
                Assert.EndsWith("0000", Node(oForm, "Signal Views", "q1").Text);

                // The first script run stops at the pause after clock 1, with q1 already 1100 and
                // no completion line.
                Click(oChip, "cmdScript");
                Assert.Contains("1 : PAUSE", Pane(oForm));
                Assert.DoesNotContain("Completed Script", Pane(oForm));
                Assert.EndsWith("1100", Node(oForm, "Signal Views", "q1").Text);
                // The second click resumes after the pause and finishes the clock-2 check.
                Click(oChip, "cmdScript");
                Assert.EndsWith("Completed Script: shift", Pane(oForm).Trim());
                Assert.DoesNotContain("ERROR", Pane(oForm));
                Assert.EndsWith("1100", Node(oForm, "Signal Views", "q2").Text);

                Click(oChip, "cmdReset");
                // Reset brings the clock label back to 0 and clears q2.
                Assert.Equal("0", Get<Label>(oChip, "lblClock").Text);
                Assert.EndsWith("0000", Node(oForm, "Signal Views", "q2").Text);
            });
        }

        [Fact]
        public void FailingScriptCheckReportsErrorInTheTranscript()
        {
            OneBench oBench = new OneBench();
            ((PausingShift)oBench["default"]).Expected = "0011";
            RunWorkbench(oBench, delegate (Form poForm)
            {
                Click(Get<ChipClock>(poForm, "ctlChip"), "cmdScript");
                Assert.Contains("ERROR: expected q1 = {0011} != {1100}", Pane((FSignals)poForm));
                // The failed check ends the run before its pause line is written.
                Assert.DoesNotContain("PAUSE", Pane((FSignals)poForm));
                // The next run starts that script over.
                Click(Get<ChipClock>(poForm, "ctlChip"), "cmdScript");
                // The next run's start line follows right after the error, which shows the script
                // starts over.
                Assert.Contains("!= {1100}\n\nStarting Hardware Script: shift", Pane((FSignals)poForm));
            });
        }

        [Fact]
        public void TreeEditsDriveTheDesignAndThePaneShowsLogsTranscriptAndTrace()
        {
            RunWorkbench(new OneBench(), delegate (Form poForm)
            {
                FSignals oForm = (FSignals)poForm;
                TreeView oTree = Get<TreeView>(oForm, "tvHardware");
                PropertyGrid oGrid = Get<PropertyGrid>(oForm, "pgView");
                RapidHardware oHardware = Get<ChipClock>(oForm, "ctlChip").RapidHardware;

                oTree.SelectedNode = Node(oForm, "Signal Sources", "d");
                Assert.IsType<SignalSource>(oGrid.SelectedObject);
                GridItem oItem = oGrid.SelectedGridItem;
                while (oItem.Parent != null) oItem = oItem.Parent;
                foreach (GridItem oCategory in oItem.GridItems)
                    foreach (GridItem oProperty in oCategory.GridItems)
                        if (oProperty.Label == "ValueAsInt") oProperty.PropertyDescriptor.SetValue(oGrid.SelectedObject, 5);
                Click(Get<ChipClock>(oForm, "ctlChip"), "cmdStep");
                // 5 shows as 0101 in 4 bits, both on source d and, after one step, on q1.
                Assert.EndsWith("0101", Node(oForm, "Signal Views", "q1").Text);
                Assert.EndsWith("0101", Node(oForm, "Signal Sources", "d").Text);

                string sLog = TextFile.BuildFileName(oHardware.Settings.OutputPath, oHardware.Settings.TopComponentName + ".srp");
                // A made-up .srp log is written and then deleted right after selecting it. The
                // pane still shows its text, so the file was read when the node was selected.
                System.IO.File.WriteAllText(sLog, "xst says hello");
                oTree.SelectedNode = Node(oForm, "Xilinx Logs", oHardware.Settings.TopComponentName + ".srp");
                System.IO.File.Delete(sLog);
                Assert.Equal("xst says hello", Pane(oForm));
                // The transcript box is unchecked while a log file is shown.
                Assert.False(Get<CheckBox>(oForm, "cbTranscript").Checked);

                Get<CheckBox>(oForm, "cbTrace").Checked = true;
                Assert.True(Get<MicroTrace>(oForm, "ctlTrace").Visible);
                Get<CheckBox>(oForm, "cbTrace").Checked = false;
                // Turning the trace off brings the transcript back on.
                Assert.True(Get<CheckBox>(oForm, "cbTranscript").Checked);
                Click(Get<ChipClock>(oForm, "ctlChip"), "cmdRefresh");
                Click(oForm, "cmdCopy");
                // Copy places the whole transcript on the clipboard.
                Assert.Equal(oHardware.Transcript.GetTranscript(), Clipboard.GetText());
            });
        }

        [Fact]
        public void ReloadingTheTreeKeepsOneComponentTree()
        {
            RunWorkbench(new OneBench(), delegate (Form poForm)
            {
                TreeNode oRoot = Get<TreeView>(poForm, "tvHardware").Nodes[0];
                int iRootNodes = oRoot.Nodes.Count;
                Get<HardwareTreeVeiw>(poForm, "oHardwareTreeView").ReloadTree();
                // Reloading has to rebuild the root's children, not add them a second time.
                Assert.Equal(iRootNodes, oRoot.Nodes.Count);
            });
        }

        [Fact]
        public void SelectHardwareListsBothDesignsAndStartsTheChosenOne()
        {
            TwoBench oBench = new TwoBench();
            RunWorkbench(oBench, delegate (Form poForm)
            {
                ListBox oList = Get<ListBox>(poForm, "lstHardware");
                Assert.Equal(new object[] { "first", "second" }, new System.Collections.ArrayList(oList.Items).ToArray());
                oList.SelectedIndex = 1;
                Click(poForm, "cmdOK");
            }, delegate (Form poForm)
            {
                // The second action gets the main window. It has to be running the design chosen
                // in the list.
                Assert.Same(oBench["second"], Get<ChipClock>(poForm, "ctlChip").RapidHardware);
            });
            // The design that was not chosen is never started.
            Assert.DoesNotContain("Starting", oBench["first"].Transcript.GetTranscript());
        }

        [Fact]
        public void CancellingTheSelectionStartsNoDesign()
        {
            TwoBench oBench = new TwoBench();
            // There is only one action, because cancelling opens no main window.
            RunWorkbench(oBench, delegate (Form poForm) { Click(poForm, "cmdCancel"); });
            Assert.Equal("", oBench["first"].Transcript.GetTranscript() + oBench["second"].Transcript.GetTranscript());
        }
    }
}
