namespace RapidHDL
{
    /// <summary>
    /// This is a Lookup Table Component
    /// </summary>
    public class LUT
    {
        /// <summary>
        /// Holds no data, and the constructor does nothing.
        /// </summary>
        public LUT()
        {
        }
    }
}
