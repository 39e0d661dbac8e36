/*
 * Holds one state of a state machine inside a parent component: its name, its numeric code, a
 * one-bit S_<name>_hot node vector and a next_S_<name> transition Condition.
 */
using System.Windows.Forms;

namespace RapidHDL
{
    public class State
    {
        public string StateName;
        public Component ParentComponent;
        public Constant StateConstant;
        public bool IsUsed;
        public Condition TransitionCondition;

        public NodeVector StateCurrentNodes;

        public int Code;

        public State(Component poParentComponent, string psStateName, int piCode)
        {
            ParentComponent = poParentComponent;
            StateCurrentNodes = new NodeVector(ParentComponent, "S_" + psStateName + "_hot", 1);
            IsUsed = false;
            Code = piCode;
            TransitionCondition = new Condition(ParentComponent, "next_S_" + psStateName);
            StateName = psStateName;
        }

        /// <summary>
        /// StateConstant stays null until this is called; it then encodes Code one-hot in piWidth
        /// bits.
        /// </summary>
        public void CreateConstant(int piWidth)
        {
            StateConstant = new Constant(ParentComponent, "S_" + StateName, Conversion.CodeOneHot(Code, piWidth));
        }
    }
}
