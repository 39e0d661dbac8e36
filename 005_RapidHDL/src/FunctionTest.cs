/*
 * Declares an internal class with an empty constructor and no members or state.
 */
namespace RapidHDL
{
    internal class FunctionTest
    {
        public FunctionTest()
        {
        }
    }
}
