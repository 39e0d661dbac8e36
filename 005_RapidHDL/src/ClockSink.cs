/*
 * A clock component that follows its first input clock node: when that node's state is defined and
 * differs from the first output node's state, it calls ToggleClock to bring the output into line.
 */
namespace RapidHDL
{
    public class ClockSink : ClockComponent
    {

        public ClockSink(Component poParentComponent, string psName)
            : base(poParentComponent, psName)
        {
        }

        public override void CalculateOutput()
        {
            Node oClockInNode = ClockIn[0];
            if ((oClockInNode.NodeState != NodeState.Undefined) &&
               (oClockInNode.NodeState != NodeState.Undefined))
            {
                Node oClockOutNode = (RapidHDL.Node)ClockOut.Nodes[0];
                if (oClockOutNode.NodeState != oClockInNode.NodeState) ToggleClock();
            }
        }
    }
}
