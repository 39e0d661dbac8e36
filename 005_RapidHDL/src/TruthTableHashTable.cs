/*
 * Declares a class with only an empty parameterless constructor.
 */
namespace RapidHDL
{
    public class TruthTableHashTable
    {
        public TruthTableHashTable()
        { }
    }
}
