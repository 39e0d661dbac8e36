/*
 * Declares an empty pipeline sorter class with only a parameterless constructor.
 */
using RapidHDL;

namespace RapidHDL.PipeLine
{
    class PipelineSorterSynced
    {
        public PipelineSorterSynced()
        {
        }

    }
}
