/*
 * Node signal states; High and Low map to 1 and 0, Tri and Undefined to negative values.
 */
namespace RapidHDL
{
    public enum NodeState
    {
        High = 1,
        Low = 0,
        Tri = -1,
        Undefined = -2
    }
}
