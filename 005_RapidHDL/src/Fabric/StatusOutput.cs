namespace RapidHDL.Fabric
{
    /// <summary>
    /// A one-bit output that reports a block's status, such as a stall or ready line.
    /// </summary>
    public class StatusOutput : Output
    {
        public StatusOutput(Block pbkParentBlock, string psName)
            : base(pbkParentBlock, psName, 1)
        {
        }

    }
}
