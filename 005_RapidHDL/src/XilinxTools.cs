/*
 * Drives external FPGA tools from generated files and reports failures as text, with an empty
 * string meaning success. StartXSTScript, AddXSTScript (called directly or through the
 * interface-file copy) and CompleteXSTScript must run in that order, since they share the static
 * project writer and also record a .ucf name in sUCF. LaunchXilinxBuild then writes an XST option
 * script and runs xst, ngdbuild, map, par and bitgen one after another in the output folder. It
 * scans each tool's log for lines starting with ERROR and stops at the first tool whose log has
 * any. Other methods unpack uploads with tar, send the bitstream with PicoCommand, and run
 * Spectrum or Icarus Verilog.
 */
using System;
using System.IO;
using System.Threading;

namespace RapidHDL 
{
    public static class XilinxTools
    {
        /// <summary>
        /// Opens xst.prj in psPath and keeps the writer in twXSTScript; AddXSTScript and
        /// CopyInterfaceFile depend on this having run first.
        /// </summary>
        public static void StartXSTScript(string psPath)
        {
            twXSTScript = TextFile.OpenFileReWrite(psPath, "xst.prj");
        }

        /// <summary>
        /// Only .v files become project lines; a .ucf file is remembered in sUCF instead and later
        /// takes precedence over the psUCF argument of LaunchXilinxBuild, with the last one added
        /// winning. Any other extension is ignored without a message, and the extension match
        /// ignores case, so "top.V" is also listed.
        /// </summary>
        public static void AddXSTScript(string psVerilogFile)
        {
            string lsExt = RapidHDL.Utility.StringTakeRightFromEnd(psVerilogFile.Trim(), '.');
            if (lsExt.ToLower() == "v")
                twXSTScript.WriteLine("verilog work " + psVerilogFile);
            else if (lsExt.ToLower() == "ucf")
                sUCF = psVerilogFile;
        }

        /// <summary>
        /// Must follow the last AddXSTScript; the writer is closed but not cleared, so later adds
        /// go to a closed writer.
        /// </summary>
        public static void CompleteXSTScript()
        {
            twXSTScript.Close();
        }

        /// <summary>
        /// Copies with overwrite enabled; include-only files are copied but never listed in
        /// xst.prj. Any exception inside the try, including one from AddXSTScript, is reported as
        /// this copy error message.
        /// </summary>
        public static string CopyInterfaceFile(string psSourcePath, string psDestinationPath, string psFileName, bool pbIncludeOnly)
        {
            try
            {
                File.Copy(TextFile.BuildFileName(psSourcePath, psFileName), TextFile.BuildFileName(psDestinationPath, psFileName), true);
                if (!pbIncludeOnly)
                    AddXSTScript(psFileName);
                return "";
            }
            catch
            {
                return "Error copying file " + psSourcePath + psFileName + " to " + psDestinationPath + psFileName;
            }
        }

        /// <summary>
        /// Reads interfacefiles.txt from psSourcePath, which is joined by plain concatenation and
        /// so needs its trailing separator.
        /// </summary>
        public static string CopyInterfaceFiles(string psSourcePath, string psDestinationPath)
        {
            TextReader loInterfaceFiles;
            try
            {
                loInterfaceFiles = TextFile.OpenFileRead(psSourcePath + "interfacefiles.txt");
            }
            catch
            {
                return "Error opening file " + psSourcePath + "interfacefiles.txt";
            }
            string lsInterfaceFile = loInterfaceFiles.ReadLine();
            string lsReply = "";
            while (lsInterfaceFile != null)
            {
                // Three passes each shrink a run of n spaces to about n/2, so runs of up to 8
                // spaces end as one (8 becomes 4, 2, 1), while a run of 9 ends as 2.
                lsInterfaceFile = lsInterfaceFile.Replace("  ", " ").Replace("  ", " ").Replace("  ", " ").Trim();
                if (lsInterfaceFile.Length > 0)
                {
                    bool lbIncludeOnly = false;
                    // A line such as "include pins.v" copies pins.v without adding it to the
                    // project; lines without the include word are copied and added.
                    if (RapidHDL.Utility.StringTakeLeftFromEnd(lsInterfaceFile, ' ').ToLower() == "include")
                    {
                        lsInterfaceFile = RapidHDL.Utility.StringTakeRightFromEnd(lsInterfaceFile, ' ');
                        lbIncludeOnly = true;
                    }
                    lsReply = CopyInterfaceFile(psSourcePath, psDestinationPath, lsInterfaceFile, lbIncludeOnly);
                    // Stops at the first failed copy; files copied before it stay in the
                    // destination.
                    if (lsReply != "")
                    {
                        loInterfaceFiles.Close();
                        return lsReply;
                    }
                }
                lsInterfaceFile = loInterfaceFiles.ReadLine();
            }
            loInterfaceFiles.Close();
            return "";
        }

        /// <summary>
        /// Collects every log line whose trimmed, upper-cased start equals psErrorLineStart, also
        /// trimmed and upper-cased. For example, with "ERROR" the line "  Error: bad port" is cut
        /// to "ERROR" and kept. Lines shorter than the prefix are left whole and so never match. A
        /// log that cannot be opened is itself returned as an error.
        /// </summary>
        public static string CheckForErrors(string psLogFilePath, string psProgramReference, string psErrorLineStart)
        {
            TextReader loLogFile;
            string lsReply = "";
            string lsCompareErrorLineStart = psErrorLineStart.Trim().ToUpper();
            try
            {
                loLogFile = TextFile.OpenFileRead(psLogFilePath);
            }
            catch
            {
                return "Error opening file " + psLogFilePath;
            }
            string lsLine = loLogFile.ReadLine();
            while (lsLine != null)
            {
                string lsCompareLine = lsLine.Trim().ToUpper();
                if (lsCompareLine.Length > lsCompareErrorLineStart.Length)
                    lsCompareLine = lsCompareLine.Substring(0, lsCompareErrorLineStart.Length);
                if (lsCompareLine == lsCompareErrorLineStart)
                    lsReply = lsReply + lsLine.Trim() + "\n";
                lsLine = loLogFile.ReadLine();
            }
            loLogFile.Close();
            // The program heading is added only when at least one line matched, so an empty result
            // still means no errors.
            if (lsReply.Length > 0)
                lsReply = psProgramReference + "\n" + lsReply;
            return lsReply;
        }

        /// <summary>
        /// Kills every running tar first, then extracts "&lt;ext&gt;.o.tar.gz" in psFolderPath and
        /// polls every 2 seconds until no tar process is left; unlike the build steps, it waits on
        /// every platform.
        /// </summary>
        public static void UnpackUploadedDirectory(string psFolderPath, string psFilterExtention)
        {
            string lsExeLocation = "tar";
            string lsArgument = " -xvf " + psFilterExtention + ".o.tar.gz";
            ShellControl.KillAllProcesses("tar");
            ShellControl.StartExe(lsExeLocation, psFolderPath, lsArgument);
            while (ShellControl.GetProcessCount(lsExeLocation) > 0)
            {
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Clears earlier outputs named after the top component, including the five logs from
        /// LogFileNames, so each CheckForErrors call reads output from this run.
        /// </summary>
        private static void CleanUpXilinx(string psPath, string psTopComponent)
        {
            TextFile.WipeDirectory(psPath, psTopComponent + ".bgn");
            TextFile.WipeDirectory(psPath, psTopComponent + ".bit");
            TextFile.WipeDirectory(psPath, psTopComponent + ".bld");
            TextFile.WipeDirectory(psPath, psTopComponent + ".drc");
            TextFile.WipeDirectory(psPath, psTopComponent + ".lso");
            TextFile.WipeDirectory(psPath, psTopComponent + ".ncd");
            TextFile.WipeDirectory(psPath, psTopComponent + ".ngc");
            TextFile.WipeDirectory(psPath, psTopComponent + ".ngd");
            TextFile.WipeDirectory(psPath, psTopComponent + ".ngr");
            TextFile.WipeDirectory(psPath, psTopComponent + ".pad");
            TextFile.WipeDirectory(psPath, psTopComponent + ".par");
            TextFile.WipeDirectory(psPath, psTopComponent + ".srp");
            TextFile.WipeDirectory(psPath, psTopComponent + ".unroutes");
            TextFile.WipeDirectory(psPath, psTopComponent + ".xpi");
            TextFile.WipeDirectory(psPath, psTopComponent + ".xst");
            TextFile.WipeDirectory(psPath, psTopComponent + "_map.map");
            TextFile.WipeDirectory(psPath, psTopComponent + "_map.mrp");
            TextFile.WipeDirectory(psPath, psTopComponent + "_map.ncd");
            TextFile.WipeDirectory(psPath, psTopComponent + "_map.pcf");
            TextFile.WipeDirectory(psPath, psTopComponent + "_pad.csv");
            TextFile.WipeDirectory(psPath, psTopComponent + "_pad.txt");
            TextFile.WipeDirectory(psPath, psTopComponent + ".gz");
        }

        /// <summary>
        /// The cleanup runs before the ise.exe check, so old outputs are removed even when the
        /// build is refused. psXilinxPath is joined by concatenation and needs its trailing
        /// separator.
        /// </summary>
        public static string LaunchXilinxBuild(string psXilinxPath, string psOutputPath, string psTopComponent, string psXilinxChip, bool pbSpeed, string psUCF)
        {

            CleanUpXilinx(psOutputPath, psTopComponent);

            if (!TextFile.FileExists(psXilinxPath + "ise.exe"))
            {
                return "Xilinx ise.exe is not located in '" + psXilinxPath + "', build failed.  Check your settings.";
            }

            Console.WriteLine("Cleaned Up");
            TextWriter loResults = TextFile.OpenFileReWrite(psOutputPath, psTopComponent + ".xst");
            // Points XST at the xst.prj in psOutputPath, so StartXSTScript must have been given
            // this same folder.
            loResults.WriteLine("run -ifn " + TextFile.BuildFileName(psOutputPath, "xst.prj"));
            loResults.WriteLine("-ifmt mixed");
            loResults.WriteLine("-top " + psTopComponent);
            // This .ngc is the input that the ngdbuild step reads.
            loResults.WriteLine("-ofn " + psTopComponent + ".ngc ");
            loResults.WriteLine("-ofmt NGC ");
            // The same target part as the later tools receive.
            loResults.WriteLine("-p " + psXilinxChip);
            // Without pbSpeed no -opt_mode line is written at all.
            if (pbSpeed)
                loResults.WriteLine("-opt_mode Speed ");
            loResults.WriteLine("-opt_level 2");
            loResults.WriteLine("-power NO");
            loResults.WriteLine("-iuc NO");
            loResults.WriteLine("-keep_hierarchy NO");
            loResults.WriteLine("-rtlview Yes");
            loResults.WriteLine("-glob_opt AllClockNets");
            loResults.WriteLine("-read_cores YES");
            loResults.WriteLine("-write_timing_constraints NO");
            loResults.WriteLine("-cross_clock_analysis YES");
            loResults.WriteLine("-hierarchy_separator /");
            loResults.WriteLine("-bus_delimiter <>");
            loResults.WriteLine("-case maintain");
            loResults.WriteLine("-slice_utilization_ratio 100");
            loResults.WriteLine("-bram_utilization_ratio 100");
            loResults.WriteLine("-dsp_utilization_ratio 100");
            loResults.WriteLine("-verilog2001 YES");
            loResults.WriteLine("-fsm_extract YES -fsm_encoding Auto");
            loResults.WriteLine("-safe_implementation no");
            loResults.WriteLine("-fsm_style lut");
            loResults.WriteLine("-ram_extract Yes");
            loResults.WriteLine("-ram_style Auto");
            loResults.WriteLine("-rom_extract Yes");
            loResults.WriteLine("-mux_style Auto");
            loResults.WriteLine("-decoder_extract YES");
            loResults.WriteLine("-priority_extract YES");
            loResults.WriteLine("-shreg_extract YES");
            loResults.WriteLine("-shift_extract YES");
            loResults.WriteLine("-xor_collapse YES");
            loResults.WriteLine("-rom_style Auto");
            loResults.WriteLine("-auto_bram_packing NO");
            loResults.WriteLine("-mux_extract YES");
            loResults.WriteLine("-resource_sharing YES");
            loResults.WriteLine("-async_to_sync NO");
            loResults.WriteLine("-use_dsp48 auto");
            loResults.WriteLine("-iobuf YES");
            loResults.WriteLine("-max_fanout 500");
            loResults.WriteLine("-bufg 32");
            loResults.WriteLine("-bufr 16");
            loResults.WriteLine("-register_duplication YES");
            loResults.WriteLine("-register_balancing No");
            loResults.WriteLine("-slice_packing YES");
            loResults.WriteLine("-optimize_primitives NO");
            loResults.WriteLine("-use_clock_enable Auto");
            loResults.WriteLine("-use_sync_set Auto");
            loResults.WriteLine("-use_sync_reset Auto");
            loResults.WriteLine("-iob auto");
            loResults.WriteLine("-equivalent_register_removal YES");
            loResults.WriteLine("-slice_utilization_ratio_maxmargin 5");
            loResults.Close();

            Console.WriteLine("Part 2");
            // Launch XST
            string lsExeLocation = "xst";
            // The script is named without a folder, which relies on psOutputPath being passed to
            // StartExe as the working folder.
            string lsArgument = " -ifn " + psTopComponent + ".xst";
            // Only xst is killed beforehand; the later tools are started without this step.
            ShellControl.KillAllProcesses("xst");

            Console.WriteLine("Part 2.a");
            ShellControl.StartExe(psXilinxPath + lsExeLocation, psOutputPath, lsArgument);

            Console.WriteLine("Part 2.b");
            
            // On Windows each step waits by polling the process count every 2 seconds; on Unix
            // there is no wait here, so the log is read as soon as StartExe returns.
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            // The .srp file is XST's log; a missing log also stops the build here.
            string lsError = CheckForErrors(psOutputPath + psTopComponent + ".srp", "xst errors:", "ERROR");
            if (lsError.Length > 0)
            {
                Console.WriteLine("Failed 1");
                return lsError;
            }

            // psUCF is used only when no .ucf came through AddXSTScript. Nothing resets sUCF, so
            // once it is set it stays for every later build in the process.
            if (sUCF.Length == 0)
                sUCF = psUCF;

            Console.WriteLine("Part 3");
            // Launch NGDBuild
            lsExeLocation = "ngdbuild";
            // Turns the .ngc into the .ngd that map reads, applying the constraint file and the
            // same part.
            lsArgument = "-dd _ngo -nt timestamp -uc " + sUCF + " -p " + psXilinxChip + " " + psTopComponent + ".ngc " + psTopComponent + ".ngd";
            ShellControl.StartExe(psXilinxPath + lsExeLocation, psOutputPath, lsArgument);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            lsError = CheckForErrors(psOutputPath + psTopComponent + ".bld", "ngdBuild errors:", "ERROR");
            if (lsError.Length > 0)
                return lsError;

            // Launch MAP
            lsExeLocation = "map";
            // Writes the mapped design to _map.ncd together with the .pcf that par reads.
            lsArgument = "-p " + psXilinxChip + " -cm area -pr b -c 100 -o " + psTopComponent + "_map.ncd " +
                         psTopComponent + ".ngd " + psTopComponent + ".pcf";
            ShellControl.StartExe(psXilinxPath + lsExeLocation, psOutputPath, lsArgument);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            lsError = CheckForErrors(psOutputPath + psTopComponent + "_map.mrp", "map errors:", "ERROR");
            if (lsError.Length > 0)
                return lsError;

            // Launch PAR
            lsExeLocation = "par";
            // Places and routes _map.ncd into psTopComponent.ncd, which bitgen takes as input.
            lsArgument = "-w -ol std -t 1 " + psTopComponent + "_map.ncd  " + psTopComponent + ".ncd " + psTopComponent + ".pcf";
            ShellControl.StartExe(psXilinxPath + lsExeLocation, psOutputPath, lsArgument);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }

            lsError = CheckForErrors(psOutputPath + psTopComponent + ".par", "place and route errors:", "ERROR");
            if (lsError.Length > 0)
                return lsError;

            // Launch bitgen
            lsExeLocation = "bitgen";
            // UploadBitFile later expects psTopComponent.bit in psOutputPath from this step.
            lsArgument = "-w -g DebugBitstream:No -g Binary:no -g CRC:Enable -g ConfigRate:4 " +
                         "-g CclkPin:PullUp -g M0Pin:PullUp -g M1Pin:PullUp -g M2Pin:PullUp -g ProgPin:PullUp -g DonePin:PullUp " +
                         "-g InitPin:Pullup -g CsPin:Pullup -g DinPin:Pullup -g BusyPin:Pullup -g RdWrPin:Pullup -g TckPin:PullUp " +
                         "-g TdiPin:PullUp -g TdoPin:PullUp -g TmsPin:PullUp -g UnusedPin:PullDown -g UserID:0xFFFFFFFF " +
                         "-g DCIUpdateMode:AsRequired -g StartUpClk:CClk -g DONE_cycle:4 -g GTS_cycle:5 " +
                         "-g GWE_cycle:6 -g LCK_cycle:NoWait -g Match_cycle:Auto -g Security:None -g DonePipe:No -g DriveDone:No -g Encrypt:No " + psTopComponent + ".ncd";
            ShellControl.StartExe(psXilinxPath + lsExeLocation, psOutputPath, lsArgument);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            lsError = CheckForErrors(psOutputPath + psTopComponent + ".bgn", "bitgen errors:", "ERROR");
            if (lsError.Length > 0)
                return lsError;

            // An empty result means none of the five logs had an ERROR line.
            return "";
        }

        /// <summary>
        /// Runs PicoCommand from a fixed folder twice, first with /c and then with /w, polling
        /// after each until no PicoCommand process remains. It returns true whatever the tools did.
        /// </summary>
        public static bool UploadBitFile(string psOutputPath, string psTopComponent)
        {
            string lsExeLocation = "PicoCommand";
            // The card's copy is named in lower case; the build's file keeps the case of psTopComponent.
            string lsArgument = "/c " + psTopComponent.ToLower() + ".bit " + TextFile.BuildFileName(psOutputPath, psTopComponent + ".bit");
            ShellControl.StartExe("c:\\pico\\bin\\" + lsExeLocation, psOutputPath, lsArgument);
            while (ShellControl.GetProcessCount(lsExeLocation) > 0)
            {
                Thread.Sleep(2000);
            }
            lsArgument = "/w " + TextFile.BuildFileName(psOutputPath, psTopComponent + ".bit");
            ShellControl.StartExe("c:\\pico\\bin\\" + lsExeLocation, psOutputPath, lsArgument);
            while (ShellControl.GetProcessCount(lsExeLocation) > 0)
            {
                Thread.Sleep(1000);
            }
            return true;
        }

        /// <summary>
        /// The order follows the build steps, so index 0 is XST's log and index 4 is bitgen's.
        /// </summary>
        public static string[] LogFileNames(string psTopComponent)
        {
            string[] laLogFiles = new string[5];
            laLogFiles[0] = psTopComponent + ".srp";   // XST log file
            laLogFiles[1] = psTopComponent + ".bld";   // NGDBUILD log file
            laLogFiles[2] = psTopComponent + "_map.mrp";   // MAP log file
            laLogFiles[3] = psTopComponent + ".par";   // PAR log file
            laLogFiles[4] = psTopComponent + ".bgn";   // BITGEN log file
            return laLogFiles;
        }

        /// <summary>
        /// Runs spectrum on leo.txt in psOutputPath after killing any running instance. It returns
        /// the whole of leospec.log when the log contains "Error(s) found", a match that is
        /// case-sensitive.
        /// </summary>
        public static string LaunchSpectrumBuild(string psSpectrumPath, string psOutputPath)
        {
            string lsExeLocation = "spectrum";
            string lsArgument = " -file leo.txt";
            ShellControl.KillAllProcesses("spectrum");
            ShellControl.StartExe(psSpectrumPath + lsExeLocation, psOutputPath, lsArgument);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            string lsLog = TextFile.ReadEntireFile(psOutputPath + "leospec.log");
            if (lsLog.Contains("Error(s) found"))
                return lsLog;
            return "";
        }

        /// <summary>
        /// psIDCode names both the compiled output and its ".scr" command file; both are relative
        /// to psOutputPath.
        /// </summary>
        public static string LaunchIcarusSim(string psIcarusPath, string psOutputPath, string psIDCode)
        {
            TextFile.DeleteFile(psOutputPath, "icarus.log");

            // Compile
            string lsExeLocation = "iverilog";
            string lsArgument = "-o " + psIDCode + " -c " + psIDCode + ".scr";
            ShellControl.KillAllProcesses("iverilog");
            string lsCompileOutput = ShellControl.StartExe(psIcarusPath + lsExeLocation, psOutputPath, lsArgument, true);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            // Any compiler output at all, warnings included, counts as failure, and the simulation
            // is skipped.
            if (lsCompileOutput.Length > 0)
                return lsCompileOutput;

            // Simulate
            lsExeLocation = "vvp";
            lsArgument = psIDCode + " -l-";
            ShellControl.KillAllProcesses("vvp");
            string lsSimOutput = ShellControl.StartExe(psIcarusPath + lsExeLocation, psOutputPath, lsArgument, true);
            if (!Utility.IsUnix())
            {
                while (ShellControl.GetProcessCount(lsExeLocation) > 0)
                {
                    Thread.Sleep(2000);
                }
            }
            // The simulation fails only if its output contains "ERROR:" in any letter case;
            // otherwise the output is discarded.
            if (lsSimOutput.ToUpper().Contains("ERROR:"))
                return lsSimOutput;
            return "";
        }

        /// <summary>
        /// Holds the .ucf name seen by AddXSTScript; an empty value means LaunchXilinxBuild falls
        /// back to its psUCF argument.
        /// </summary>
        private static string sUCF = "";
        /// <summary>
        /// Open only between StartXSTScript and CompleteXSTScript.
        /// </summary>
        private static TextWriter twXSTScript;
    }
}
