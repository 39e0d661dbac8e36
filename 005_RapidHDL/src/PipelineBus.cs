/*
 * Splits one bus into a 1-bit stall line, a 1-bit data_ready line and a data vector, each
 * reachable by name, so two pipeline stages can be joined field by field.
 */
namespace RapidHDL
{
    public class PipelineBus : Bus
    {
        /// <summary>
        /// The base width counts the two control bits, so a width of 8 gives a 10-bit bus.
        /// </summary>
        public PipelineBus(Component poParentComponent, string psName, int piWidth)
            : base(poParentComponent, psName, piWidth + 2)
        {
            // stall
            DefineNodeVector("stall", 1);
            // data_ready
            DefineNodeVector("data_ready", 1);
            // data
            DefineNodeVector("data", piWidth);
        }

        public NodeVector DataReady { get { return this["data_ready"]; } }
        public NodeVector Data { get { return this["data"]; } }
        public NodeVector Stall { get { return this["stall"]; } }

        public void Join(PipelineBus poBus)
        {
            Stall.Join(poBus.Stall);
            DataReady.Join(poBus.DataReady);
            Data.Join(poBus.Data);
        }
    }
}
