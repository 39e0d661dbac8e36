/*
 * Carries every build option as a public field: paths, target chip, clock values, which top-level
 * signals to generate, SDRAM sizes, and build, synthesis and simulation switches. The constructor
 * fills all 32 fields with defaults. A design then overrides them directly or through
 * CopySettings. Normalize rewrites five of the path fields.
 */
namespace RapidHDL
{
    public class Settings
    {
        public int ClockFrequency;
        public string OutputPath;
        public string InterfaceSourcePath;
        public string XilinxToolsPath;
        public string XilinxChip;
        public bool OptimizeSpeed;
        public bool UseClock;
        public bool UseReset;
        public bool UseStart;
        public string TopComponentName;
        public bool DisableCheckWellFormed;
        public bool UseSDRAM;
        public int SDRAMDataBits;
        public int SDRAMAddressBits;
        public int SDRAMBankBits;
        public int SDRAMMaskBits;
        public bool UseFIFO;
        public bool BuildHardware;
        public bool RunFromXilinx;
        public bool ForceBuildHardware;
        public bool UseTestBus;
        public bool BuildRemote;
        public string BuildServerPath;
        public bool SkipVerilogGeneration;
        public bool SynthASIC;
        public string SynthLibaray;
        public bool SimulateVerilog;
        public string IcarusPath;
        public string LeonardoPath;
        public int ClockPeriodNs;
        public StructureTransformType OutputFormat;
        public string RemoteFPGAServer;

        /// <summary>
        /// These defaults apply until a design's ConfigureSettings or CopySettings replaces them.
        /// Folders of the project are taken from the working folder (the checkout), made absolute.
        /// </summary>
        public Settings()
        {
            // The home folder ends in a backslash and the subfolders below are joined with
            // backslashes, so these defaults are Windows-style paths. IcarusPath alone is set to a
            // slash-separated path.
            string sHome = System.IO.Directory.GetCurrentDirectory() + "\\";
            ClockFrequency = 1;
            // OutputPath is the folder that ScriptHelper.NewFile opens its files in, here rhdl_out
            // under the working folder.
            OutputPath = sHome + "rhdl_out";
            InterfaceSourcePath = sHome + "extras\\hdl\\pico";
            XilinxToolsPath = sHome + "stubs\\xilinx";
            XilinxChip = "xc4vlx25-sf363-12";
            UseClock = true;
            UseReset = true;
            UseStart = true;
            UseSDRAM = false;
            UseFIFO = false;
            SynthASIC = false;
            SynthLibaray = "tsmc035_typ";
            OptimizeSpeed = true;
            BuildHardware = false;
            RunFromXilinx = false;
            TopComponentName = "CFBase";
            OutputFormat = StructureTransformType.Verilog;
            ForceBuildHardware = false;
            // The four SDRAM widths are set to 32 data, 24 address, 4 bank and 2 mask bits, even
            // though UseSDRAM starts false.
            SDRAMDataBits = 32;
            SDRAMAddressBits = 24;
            SDRAMBankBits = 4;
            SDRAMMaskBits = 2;
            BuildRemote = false;
            DisableCheckWellFormed = false;
            BuildServerPath = "buildserver.example:8080";
            SkipVerilogGeneration = false;
            UseTestBus = false;
            SimulateVerilog = false;
            IcarusPath = "/usr/bin";
            LeonardoPath = sHome + "stubs\\leonardo";
            ClockPeriodNs = 100;
            RemoteFPGAServer = "";
        }

        /// <summary>
        /// Only OutputPath, InterfaceSourcePath, XilinxToolsPath, IcarusPath and LeonardoPath pass
        /// through Utility.NormalizePath. BuildServerPath, RemoteFPGAServer and the other strings
        /// keep their values as set.
        /// </summary>
        public void Normalize()
        {
            this.OutputPath = Utility.NormalizePath(this.OutputPath);
            this.InterfaceSourcePath = Utility.NormalizePath(this.InterfaceSourcePath);
            this.XilinxToolsPath = Utility.NormalizePath(this.XilinxToolsPath);
            this.IcarusPath = Utility.NormalizePath(this.IcarusPath);
            this.LeonardoPath = Utility.NormalizePath(this.LeonardoPath);
        }

        /// <summary>
        /// Copies all 32 fields one by one from poSettings, so afterwards this instance matches it
        /// field for field. A new field needs a line here and a default in the constructor, or the
        /// copy keeps this instance's old value. Normalize is not run, so copied paths stay exactly
        /// as the source held them. poSettings must not be null.
        /// </summary>
        public void CopySettings(Settings poSettings)
        {
            this.ClockFrequency = poSettings.ClockFrequency;
            this.OutputPath = poSettings.OutputPath;
            this.InterfaceSourcePath = poSettings.InterfaceSourcePath;
            this.XilinxToolsPath = poSettings.XilinxToolsPath;
            this.XilinxChip = poSettings.XilinxChip;
            this.UseClock = poSettings.UseClock;
            this.UseReset = poSettings.UseReset;
            this.UseStart = poSettings.UseStart;
            this.UseSDRAM = poSettings.UseSDRAM;
            this.UseFIFO = poSettings.UseFIFO;
            this.OptimizeSpeed = poSettings.OptimizeSpeed;
            this.BuildHardware = poSettings.BuildHardware;
            this.RunFromXilinx = poSettings.RunFromXilinx;
            this.TopComponentName = poSettings.TopComponentName;
            this.OutputFormat = poSettings.OutputFormat;
            this.ForceBuildHardware = poSettings.ForceBuildHardware;
            this.SDRAMDataBits = poSettings.SDRAMDataBits;
            this.SDRAMAddressBits = poSettings.SDRAMAddressBits;
            this.SDRAMBankBits = poSettings.SDRAMBankBits;
            this.SDRAMMaskBits = poSettings.SDRAMMaskBits;
            this.BuildRemote = poSettings.BuildRemote;
            this.DisableCheckWellFormed = poSettings.DisableCheckWellFormed;
            this.BuildServerPath = poSettings.BuildServerPath;
            this.SkipVerilogGeneration = poSettings.SkipVerilogGeneration;
            this.UseTestBus = poSettings.UseTestBus;
            this.SynthASIC = poSettings.SynthASIC;
            this.SynthLibaray = poSettings.SynthLibaray;
            this.SimulateVerilog = poSettings.SimulateVerilog;
            this.IcarusPath = poSettings.IcarusPath;
            this.LeonardoPath = poSettings.LeonardoPath;
            this.ClockPeriodNs = poSettings.ClockPeriodNs;
            this.RemoteFPGAServer = poSettings.RemoteFPGAServer;
        }

    }
}
