/*
 * Measures device IO through PicoInvoke: it attaches the given image, writes 7 to one address,
 * then reads it back 65536 times per repeat. At the first mismatch it returns the elapsed time and
 * the bad value; if every read matches, it returns the time and throughput.
 */
using PicoInterface;

namespace RapidHDL
{
    public static class FPGATest
    {
        public static string IOTestMessage(string psImage, int piAddress, int piRepeat)
        {
            Timer oTimer = new Timer();

            PicoIO.Attach(psImage);

            PicoInvoke.WriteDevice(piAddress, 7);
            oTimer.Start();

            int iCount = 0;

            for( ; iCount < piRepeat; iCount++ )
            {
                int iValue = 0;
                for( ; iValue < 65536; iValue++ )
                {
                    int iResult = PicoInvoke.ReadDevice(piAddress);
                    if( iResult != 7 )
                    {
                        oTimer.Stop();
                        return "IO Test Failed after " + oTimer.Duration.ToString() + ".  " + iResult.ToString();
                    }
                }
            }

            oTimer.Stop();
            return "IO Test Complete - " + oTimer.Duration.ToString() + " & " + IOPerSec(piRepeat, 0, oTimer.Duration) + " per sec";
        }

        /// <summary>
        /// Total reads divided by elapsed time: repeat 2, count 0 and a duration of 4.0 give 131072
        /// / 4.0 = 32768.
        /// </summary>
        public static double IOPerSec(int piRepeat, int piCount, double piTimer)
        {
            return ((65536 * piRepeat) + piCount) / piTimer;
        }
    }
}
