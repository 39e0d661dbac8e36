/*
 * Declares a component type whose constructor only passes the parent and name to the base class.
 */
namespace RapidHDL {
public class ClockDividerComponent : Component {
    public ClockDividerComponent(Component poParentComponent,string psName):base(poParentComponent,psName) {
    }
}
}
