/*
 * A fixed-size array of Node slots, readable by index only; every slot starts null.
 */
namespace RapidHDL
{
    public class StateVector
    {
        private Node[] naNodes;
        private int iSize;

        public StateVector(int piSize)
        {
            iSize = piSize;
            naNodes = new Node[piSize];
        }

        public Node this[int piIndex]
        {
            get
            {
                return naNodes[piIndex];
            }
        }
    }
}
