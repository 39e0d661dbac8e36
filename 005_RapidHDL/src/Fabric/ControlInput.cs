/*
 * An Input fixed at one bit wide; Input.JoinWithSelect uses these as per-connection select lines.
 */
namespace RapidHDL.Fabric
{
    public class ControlInput : Input
    {
        public ControlInput(Block pbkParentBlock, string psName)
            : base(pbkParentBlock, psName, 1)
        {
        }

    }
}
