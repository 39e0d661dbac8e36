using RapidHDL;
using Xunit;

namespace RapidHDL.Tests
{
    /// <summary>
    /// The library's rules for IO packets read from the card stand-in (libPicoInvoke.so, whose
    /// FIFO loops back what is written) and for value conversions.
    /// </summary>
    [Collection("Pico card")]
    public class PacketTests
    {
        /// <summary>Puts the words in the card's FIFO and lets IOInterface read them.</summary>
        static void Receive(params ushort[] paWords)
        {
            global::PicoInterface.PicoIO.WriteArray(paWords, paWords.Length);
            IOInterface.CheckFPGA();
        }

        /// <summary>
        /// Packets of three 14-bit words tagged 1, 2, 3 (data 1 and 2, route 6 &lt;&lt; 2): the first
        /// read ends after the first packet's second word, the next after the second packet's first.
        /// </summary>
        [Fact]
        public void PacketCutByTheEndOfAReadIsCompletedByTheNext()
        {
            IOInterface.CheckFPGA();
            IOInterface.PacketsIn.Reset();
            Receive(0x4001, 0x8000);
            Receive(0xC000 | 6 << 6, 0x4002);
            Receive(0x8000, 0xC000 | 6 << 6);
            Assert.Equal(2, IOInterface.PacketsIn.PacketCount);
            Assert.Equal(1u, IOInterface.PacketsIn.Packets[0].Data);
            Assert.Equal(2u, IOInterface.PacketsIn.Packets[1].Data);
            Assert.Equal(6u, IOInterface.PacketsIn.Packets[1].Route);
            IOInterface.PacketsIn.Reset();
        }

        [Fact]
        public void HexValueTakesLowercaseDigits()
        {
            Assert.Equal("10101111", Conversion.StringFormatToBinary("af", SignalFormat.Hex, 8));
        }
    }
}
