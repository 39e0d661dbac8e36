/*
 * Component with one sink vector DATA_I of the given width and no outputs, so signals can end
 * there.
 */
namespace RapidHDL
{
    class SignalTerminator: Component
    {
        public NodeVector InputNodes;
        public SignalTerminator(Component poParentComponent, string psName, int piWidth)
            : base(poParentComponent, psName)
        {
            this.InputNodes = this.CreateNodeVector("DATA_I", piWidth, NodeFlowType.Sink);
        }
    }
}
