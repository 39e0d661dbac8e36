namespace RapidHDL
{
    /// <summary>
    /// Holds connections to SDRAM interface.
    /// </summary>
    public class SDRAMInterface: Component
    {
        /// <summary>
        /// Data Nodes Into SDRAM
        /// </summary>
        public NodeVector SysDataIn;

        /// <summary>
        /// Data Nodes Out of SDRAM
        /// </summary>
        public NodeVector SysDataOut;

        /// <summary>
        /// Address to SDRAM (WORD)
        /// </summary>
        public NodeVector SysAddress;

        /// <summary>
        /// SDRAM Control - Write if High
        /// </summary>
        public NodeVector SysWrite;

        /// <summary>
        /// SDRAM Command - Start to Issue
        /// </summary>
        public NodeVector SysStart;

        /// <summary>
        /// SDRAM Command - Busy Status
        /// </summary>
        public NodeVector SysBusy;

        /// <summary>
        /// Instantiate a new SDRAM Interface
        /// </summary>
        /// <param name="poParentComponent">Parent Component which acts as container for SDRAM Interface</param>
        /// <param name="psName">SDRAM interface name</param>
        public SDRAMInterface(Component poParentComponent, string psName) : base(poParentComponent, psName)
        {
            // Data and address widths are read from RapidHardware.Settings at construction, so
            // those settings must be set before this component is created.
            SysDataIn = this.CreateNodeVector("sys_data_in", this.RapidHardware.Settings.SDRAMDataBits);
            SysDataOut = this.CreateNodeVector("sys_data_out", this.RapidHardware.Settings.SDRAMDataBits);
            SysAddress = this.CreateNodeVector("sys_addr", this.RapidHardware.Settings.SDRAMAddressBits);
            // Write, start and busy are single-bit control lines.
            SysWrite = this.CreateNodeVector("sys_write", 1);
            SysStart = this.CreateNodeVector("sys_start", 1);
            SysBusy = this.CreateNodeVector("sys_busy", 1);
        }

        /// <summary>
        /// Left empty because this component only declares ports and builds no internal structure.
        /// </summary>
        public override void GenerateStructure()
        {
        }
    }
}
