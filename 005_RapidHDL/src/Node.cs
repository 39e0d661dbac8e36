/*
 * Enumerations for a node's flow direction and for a component's relationship to the current one.
 */
namespace RapidHDL
{
    public enum NodeFlowType
    {
        Passthrough,
        Source,
        Sink
    };

    public enum ComponentRelationship
    {
        ParentComponent,
        ThisComponent,
        ChildComponent,
        CousinComponent
    }
}
