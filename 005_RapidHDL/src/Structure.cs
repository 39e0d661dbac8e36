/*
 * Owns the top-level component and its external interface, and runs the hardware flow around them:
 * structure generation, simulation start, component self-tests, Verilog output, test-bench
 * simulation, synthesis and loading the bitfile. BuildHardwareSource writes generated files into a
 * temp folder under the output path and copies only the changed ones into the output path.
 * FileChanged records whether that copy changed anything, and BuildHardware uses it to skip or
 * confirm an unchanged rebuild. Results go to the transcript, and most steps return true for
 * success and false for failure.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;

namespace RapidHDL
{
    public class Structure
    {
        public SharedDataCoordinator ComponentSharedDataCoordinator;
        public TruthTableCoordinator TruthTableCoordinator;
        public RapidHardware RapidHardware;

        public TopLevelComponent TopLevelComponent;
        public ExternalInterfaceComponent ExternalInterface;

        /// <summary>
        /// Starts true so the first build never prompts. It becomes false after a generation that
        /// copies no changed files, or after a successful BuildHardware.
        /// </summary>
        public bool FileChanged;
        /// <summary>
        /// Type names to skip during a test run. The path overload of TestComponent and TestAll
        /// reset it, and it must be set before the four-argument overload runs, because that
        /// overload reads it.
        /// </summary>
        Hashtable oTestedComponents;

        public Structure(RapidHardware poRapidHardware)
        {
            this.RapidHardware = poRapidHardware;
            this.TruthTableCoordinator = new TruthTableCoordinator();
            this.TopLevelComponent = new TopLevelComponent(poRapidHardware);
            ComponentSharedDataCoordinator = new SharedDataCoordinator();
            ExternalInterface = new ExternalInterfaceComponent(TopLevelComponent);
            FileChanged = true;
        }

        /// <summary>
        /// Always returns true; generation failures surface as exceptions.
        /// </summary>
        public bool GenerateStructure()
        {
            this.TopLevelComponent.BaseGenerateStructure();
            return true;
        }

        public bool GenerateExternalInterface()
        {
            ExternalInterface.GenerateExternalSignalInterface();
            if (!ExternalInterface.SortStructure()) return false;
            // Sorting must succeed before validation runs. The well-formedness check is on unless
            // the DisableCheckWellFormed setting is set.
            if (!ExternalInterface.ValidateWellFormedComponent(!RapidHardware.Settings.DisableCheckWellFormed)) return false;
            return true;
        }

        public bool StartSimulation()
        {
            // Applies the same sort-then-validate pair to the top-level component.
            if (!TopLevelComponent.SortStructure()) return false;
            if (!TopLevelComponent.ValidateWellFormedComponent(!RapidHardware.Settings.DisableCheckWellFormed)) return false;
            return true;
        }

        public string TestComponent(string psTestName, string psComponentPath)
        {
            return TestComponent(psTestName,psComponentPath,false);
        }
        public string TestComponent(string psTestName, string psComponentPath,bool pbTestChildren)
        {
            // A failed lookup is returned as failure text rather than thrown. The skip table is
            // cleared so the run starts fresh, and names are prefixed with the parent's
            // hierarchical name.
            Component oComponent = GetComponent(psComponentPath);
            if (oComponent == null) return "Component " + psComponentPath + " failed.  Component not found.";
            oTestedComponents = new Hashtable();
            return TestComponent(psTestName, oComponent, oComponent.ParentComponent.HirarchicalName,pbTestChildren);
        }
        /// <summary>
        /// Each component is tested in its own new RapidHardware instance, with simulation trace
        /// logging to the console. A non-empty result is wrapped: a Not named "inv" whose test
        /// returns "0 = 1" gives "Component of type 'RapidHDL.Not' failed test '...' and returned
        /// '0 = 1'.  {TopLevelComponent.inv}". With pbTestChildren, children are tested depth first
        /// and the first failure is returned; an empty string means every tested component passed.
        /// </summary>
        public string TestComponent(string psTestName,Component poComponent,string psComponentNameHirarchy, bool pbTestChildren)
        {
            RapidHardware oRapidHardware = new RapidHardware();
            oRapidHardware.Structure.ExternalInterface.IntitializeExternalSignalInterface(14, 13, 13, 16);
            oRapidHardware.InternalLog.EnableDisplayToConsole = true;
            oRapidHardware.InternalLog.DisplayLogs.Add(LogType.SimulationTrace);

            string sComponentName = poComponent.GetType().ToString();
            // Skipping is by full type name, so it covers every instance of a type already listed.
            if (oTestedComponents.ContainsKey(sComponentName)) return "";

            string sHierarchicalName = psComponentNameHirarchy+"."+poComponent.Name;


            oRapidHardware.InternalLog.Log(LogType.SimulationTrace,"");
            oRapidHardware.InternalLog.Log(LogType.SimulationTrace, "***** Starting Test of " + sComponentName + " ********");
            string sReturn = poComponent.BaseTestComponent(oRapidHardware, psTestName);
            oRapidHardware.InternalLog.Log(LogType.SimulationTrace, "====== Finished Test of " + sComponentName + " ========");
            oRapidHardware.InternalLog.Log(LogType.SimulationTrace, "");

            if (sReturn != "") return "Component of type '" + sComponentName + "' failed test '" + psTestName + "' and returned '" + sReturn + "'.  {" + sHierarchicalName + "}";

            if (!pbTestChildren) return "";

            foreach (Component oChildComponent in poComponent.Components.Values)
            {
                string sErrors = TestComponent(psTestName, oChildComponent, sHierarchicalName,true);
                if (sErrors != "") return sErrors;
            }

            return "";
        }

        /// <summary>
        /// Tests each direct child of the top-level component along with its children. The result
        /// holds one line per child, empty when that child passes, so a fully passing run returns
        /// only newlines.
        /// </summary>
        public string TestAll(string psTestName)
        {
            string sReturn = "";
            string sAllReturn = "";
            string psComponentNameHirarchy = "TopLevelComponent";
            Debug.WriteLine("********** Starting TestAll " + psTestName + "  **************");
            oTestedComponents = new Hashtable();
            foreach (Component oComponent in TopLevelComponent.Components.Values)
            {
                sReturn = TestComponent(psTestName, oComponent, psComponentNameHirarchy,true);
                sAllReturn = sAllReturn + sReturn + "\n";
            }
            Debug.WriteLine("********** Finished TestAll " + psTestName + "  **************");
            return sAllReturn;
        }

        /// <summary>
        /// FileChanged is cleared before writing; CopyFromTemp sets it again according to whether
        /// any written file differs.
        /// </summary>
        private bool TransformStructureToVerilog()
        {
            FileChanged = false;
            this.ExternalInterface.PrepareVerilogStructure();
            this.ExternalInterface.BaseTransformStructureToVerilog();
            this.TopLevelComponent.WriteTopVerilog();
            return true;
        }

        /// <summary>
        /// Compares each temp file with the file of the same name in the output path, and copies it
        /// over (overwriting) only when they differ. FileChanged ends true if at least one copy
        /// happened, and files present only in the output path are left alone. Returns true
        /// whenever it completes; IO failures propagate as exceptions.
        /// </summary>
        public bool CopyFromTemp()
        {
            string sTempFolder = this.RapidHardware.Settings.OutputPath+"temp\\";
            string sProjectFolder = this.RapidHardware.Settings.OutputPath;
            string[] ssWrittenFiles = System.IO.Directory.GetFiles(TextFile.OSPath(sTempFolder));
            bool bFilesChanged = false;
            foreach(string sWrittenFilePath in ssWrittenFiles)
            {
                string sWrittenFileName = System.IO.Path.GetFileName(sWrittenFilePath);
                if (!TextFile.CheckFilesMatch(sTempFolder, sWrittenFileName, sProjectFolder, sWrittenFileName, 1))
                {
                    bFilesChanged = true;
                    System.IO.File.Copy(TextFile.BuildFileName(sTempFolder, sWrittenFileName), TextFile.BuildFileName(sProjectFolder, sWrittenFileName), true);
                }
            }
            this.FileChanged = bFilesChanged;
            return true;
        }

        /// <summary>
        /// An empty error string from the test-bench run counts as success.
        /// </summary>
        public bool SimulateHardwareSource()
        {
            this.RapidHardware.Transcript.AddTranscript("Verilog Simulation Started");
            string sErrors = this.RapidHardware.HardwareScripts.SimulateVerilogTestBenches();
            if (sErrors != "")
            {
                this.RapidHardware.Transcript.AddTranscript(sErrors);
                this.RapidHardware.Transcript.AddTranscript("Verilog Simulation Failed");
                return false;
            }
            else
            {
                this.RapidHardware.Transcript.AddTranscript("Verilog Simulation Complete");
                return true;
            }
        }

        /// <summary>
        /// Follows the same pattern as SimulateHardwareSource, for the post-synthesis test benches.
        /// </summary>
        public bool SimulateSynthesisSource()
        {
            this.RapidHardware.Transcript.AddTranscript("Verilog Post-Synthesis Simulation Started");
            string sErrors = this.RapidHardware.HardwareScripts.SimulateSynthesisVerilogTestBenches();
            if (sErrors != "")
            {
                this.RapidHardware.Transcript.AddTranscript(sErrors);
                this.RapidHardware.Transcript.AddTranscript("Verilog Post-Synthesis Simulation Failed");
                return false;
            }
            else
            {
                this.RapidHardware.Transcript.AddTranscript("Verilog Post-Synthesis Simulation Complete");
                return true;
            }
        }


        /// <summary>
        /// The order matters. Both folders must exist before temp is wiped, interface files are
        /// copied before the structure is transformed, and the XST script is started before any
        /// file is written and completed after the copy. An interface copy error still completes
        /// the script before returning false.
        /// </summary>
        public bool BuildHardwareSource()
        {
            string sErrors = "";
            if (!TextFile.FolderExists(this.RapidHardware.Settings.OutputPath))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(TextFile.OSPath(this.RapidHardware.Settings.OutputPath));
                }
                catch
                {
                    this.RapidHardware.Transcript.AddTranscript("Unable to create folder " + this.RapidHardware.Settings.OutputPath);
                    return false;
                }
            }
            if (!TextFile.FolderExists(this.RapidHardware.Settings.OutputPath + "temp\\"))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(TextFile.OSPath(this.RapidHardware.Settings.OutputPath + "temp\\"));
                }
                catch
                {
                    this.RapidHardware.Transcript.AddTranscript("Unable to create folder " + this.RapidHardware.Settings.OutputPath + "temp\\");
                    return false;
                }
            }
            // Wiping temp keeps files from an earlier run out of CopyFromTemp's comparison.
            TextFile.WipeDirectory(this.RapidHardware.Settings.OutputPath + "temp\\", "*");
            try
            {
                XilinxTools.StartXSTScript(this.RapidHardware.Settings.OutputPath);
            }
            catch
            {
                this.RapidHardware.Transcript.AddTranscript("Error starting XST script in folder " + this.RapidHardware.Settings.OutputPath);
                return false;
            }
            sErrors = XilinxTools.CopyInterfaceFiles(RapidHardware.Settings.InterfaceSourcePath, RapidHardware.Settings.OutputPath);
            if (sErrors != "")
            {
                this.RapidHardware.Transcript.AddTranscript(sErrors);
                XilinxTools.CompleteXSTScript();
                return false;
            }
            // Only the Verilog format writes anything; TransformStructure ignores other values.
            this.TransformStructure(this.RapidHardware.Settings.OutputFormat);
            this.RapidHardware.HardwareScripts.WriteVerilogTestBenches();
            if (!CopyFromTemp()) return false;
            XilinxTools.CompleteXSTScript();
            this.RapidHardware.Transcript.AddTranscript("Hardware Generation Complete");
            return true;
        }


        /// <summary>
        /// Runs synthesis, remotely or locally, then loads the bitfile and starts the FPGA
        /// interface. With pbPrompt and unchanged source, the user may skip the rebuild and, when a
        /// remote FPGA server is set, choose whether to load the existing bitfile. Any exception is
        /// caught, written to the transcript and reported as false.
        /// </summary>
        public bool BuildHardware(bool pbPrompt)
        {
            try
            {
                bool bRunSynth = true;
                bool bDoBuild = true;
                // bDoBuild stays true unless the user declines; later it decides whether the
                // remote bitfile is loaded.
                if (!FileChanged && pbPrompt)
                    if (MessageBox.Show("Rebuild Hardware?", "Source Files Unchanged", MessageBoxButtons.YesNo) == DialogResult.No)
                        bDoBuild = false;

                if (FileChanged || bDoBuild)
                {
                    string sErrors;
                    // A failed remote build offers a local build instead. Yes sets bRunSynth so
                    // local synthesis runs; No returns false.
                    if (this.RapidHardware.Settings.BuildRemote)
                    {
                        bRunSynth = false;
                        this.RapidHardware.Transcript.AddTranscript("Building Remotely");
                        RemoteSynth oRemoteSynth = new RemoteSynth(this);
                        sErrors = oRemoteSynth.XilinxRemoteBuild();
                        if (sErrors.Length > 0)
                        {
                            this.RapidHardware.Transcript.AddTranscript("Failed running Remote Synthesis");
                            this.RapidHardware.Transcript.AddTranscript(sErrors);
                            if (MessageBox.Show("Remote Build Error: \n"+sErrors+"\n\nTry building locally?","Remote Build Hardware", MessageBoxButtons.YesNo) == DialogResult.No) return false;
                            bRunSynth = true;
                        }
                    }
                    if (bRunSynth)
                    {
                        sErrors = XilinxTools.LaunchXilinxBuild(RapidHardware.Settings.XilinxToolsPath, this.RapidHardware.Settings.OutputPath, this.RapidHardware.Settings.TopComponentName, this.RapidHardware.Settings.XilinxChip, this.RapidHardware.Settings.OptimizeSpeed, "");
                        if (sErrors.Length > 0)
                        {
                            this.RapidHardware.Transcript.AddTranscript("Failed running Synthesis");
                            this.RapidHardware.Transcript.AddTranscript(sErrors);
                            return false;
                        }
                    }
                    this.RapidHardware.Transcript.AddTranscript("Synthesis Completed");

                    // With no remote FPGA server configured, the bitfile is uploaded locally right
                    // after synthesis; otherwise the upload happens in the block below.
                    if (this.RapidHardware.Settings.RemoteFPGAServer == "")
                    {
                        if (!XilinxTools.UploadBitFile(this.RapidHardware.Settings.OutputPath, this.RapidHardware.Settings.TopComponentName)) return false;
                    }
                }
                if (RapidHardware.Settings.RemoteFPGAServer != "")
                {
                    // Example: source unchanged, pbPrompt true and the rebuild declined. The user
                    // is then asked whether to load the existing bitfile, and Yes loads it without
                    // rebuilding.
                    if (!FileChanged && pbPrompt && !bDoBuild) if (MessageBox.Show("Load Remote Bitfile?", "Source Files Unchanged", MessageBoxButtons.YesNo) == DialogResult.No) bDoBuild = false; else { bDoBuild = true; };
                    if (bDoBuild)
                    {
                        // The server's copy is named in lower case ("Top" gives "top.bit"); the
                        // build's file keeps the case of the top component.
                        string sBitName = RapidHardware.Settings.TopComponentName.ToLower() + ".bit";
                        string sBitPath = TextFile.BuildFileName(this.RapidHardware.Settings.OutputPath, RapidHardware.Settings.TopComponentName + ".bit");
                        // The server must answer exactly "OK" to PrepareBitFile and later to
                        // UploadBitFile; any other reply is logged and fails the build.
                        PicoSvc oPicoSvc = new PicoSvc(RapidHardware.Settings.RemoteFPGAServer);
                        string sResult = oPicoSvc.PrepareBitFile(RapidHardware.Settings.TopComponentName);
                        if (sResult != "OK")
                        {
                            this.RapidHardware.Transcript.AddTranscript("Failed to upload bitfile to remote FPGA.");
                            this.RapidHardware.Transcript.AddTranscript(sResult);
                            return false;
                        }
                        RemoteSynth oRemoteSynth = new RemoteSynth(this);
                        // UploadBitFile is requested only after PostFile succeeds. A failed post
                        // becomes an error reply, handled the same way as a refusal.
                        if (oRemoteSynth.PostFile(sBitPath, sBitName, RapidHardware.Settings.RemoteFPGAServer))
                            sResult = oPicoSvc.UploadBitFile(RapidHardware.Settings.TopComponentName);
                        else
                            sResult = "Error uploading " + sBitName;
                        if (sResult != "OK")
                        {
                            this.RapidHardware.Transcript.AddTranscript("Failed to upload bitfile to remote FPGA.");
                            this.RapidHardware.Transcript.AddTranscript(sResult);
                            return false;
                        }
                    }
                }

                // Also reached when the user skipped every step. FileChanged is cleared only here,
                // on success.
                this.RapidHardware.Transcript.AddTranscript("Bitfile Loaded");
                this.RapidHardware.FPGAInterface.Start();
                this.FileChanged = false;
                return true;
            }
            catch (Exception oEx)
            {
                this.RapidHardware.Transcript.AddTranscript("Runtime Error: " + oEx.Message);
                return false;
            }
        }

        public void TransformStructure(StructureTransformType peStructureTransformType)
        {
            switch (peStructureTransformType)
            {
                case StructureTransformType.Verilog:
                    TransformStructureToVerilog();
                    break;
            }
        }

        /// <summary>
        /// Path lookups go through the top-level component; TestComponent treats a null result as
        /// not found.
        /// </summary>
        public Component GetComponent(string psPath)
        {
            return TopLevelComponent.GetComponent(psPath);
        }

        public NodeVector GetNodeVector(string psPath)
        {
            return TopLevelComponent.GetNodeVector(psPath);
        }

        /// <summary>
        /// Output made only of whitespace counts as success, because the error text is trimmed
        /// before the check.
        /// </summary>
        public bool SynthesizeHardware()
        {
            this.RapidHardware.Transcript.AddTranscript("Starting ASIC Synthesis");
            TopLevelComponent.WriteLeonardoScript();
            string sErrors = XilinxTools.LaunchSpectrumBuild(this.RapidHardware.Settings.LeonardoPath, this.RapidHardware.Settings.OutputPath);
            if (sErrors.Trim().Length > 0)
            {
                this.RapidHardware.Transcript.AddTranscript(sErrors);
                this.RapidHardware.Transcript.AddTranscript("ASIC Synthesis Failed");
                return false;
            }
            this.RapidHardware.Transcript.AddTranscript("Completed ASIC Synthesis");
            return true;
        }
    }
}
