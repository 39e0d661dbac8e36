/*
 * Plain value type holding three integers (iABit, iBBit, iWidth) and the flag bLSB, with no
 * behavior.
 */
namespace RapidHDL
{
    public struct BusMap
    {
        public int iABit;
        public int iBBit;
        public int iWidth;
        public bool bLSB;
    }
}
