/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace RapidHDL.ALU
{
    internal class IFabric
    {
        public IFabric()
        {
        }

    }
}
