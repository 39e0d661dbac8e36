/*
 * Checks a word range of the RAM bus. It fills addresses piStart up to piMax-1 with 0xAAAAAAAA
 * through batched MemoryBlock posts. It then reads each address back one at a time and prints
 * every contiguous run of mismatching addresses to the console.
 */
using System;

namespace RapidHDL
{
    /// <summary>
    /// Really really simple ram bus testing.
    /// </summary>
    public static class IOMemoryTest
    {
        // Only 4 commands are queued at a time.

        /// <summary>
        /// Write through and then read back memory. Any read faults are logged as errors.
        /// </summary>
        public static void TestMemory(int piStart, int piMax)
        {
            MemoryBlock MB = new MemoryBlock();

            for (int h = piStart; h < piMax; h++)
            {
                // Once the block holds OUTPUT_BLOCK_WORDS_MAX entries it is posted and cleared, so
                // no post goes over that limit; a failed post dumps the block with DebugDisplay.
                if (MB.MemoryList.Count == IOInterface.OUTPUT_BLOCK_WORDS_MAX)
                {
                    if (!IOInterface.PostMemory(ref MB))
                    {
                        MB.DebugDisplay();
                    }
                    MB.Reset();
                }
                MB.WriteMemory(h, 0xAAAAAAAA);
            }
            for (int h = piStart; h < piMax; h++)
            {
                if (MB.MemoryList.Count == IOInterface.OUTPUT_BLOCK_WORDS_MAX)
                {
                    if (!IOInterface.PostMemory(ref MB))
                    {
                        MB.DebugDisplay();
                    }
                    MB.Reset();
                }
                MB.WriteMemory(h, 0xAAAAAAAA);
            }

            // Flushes the last partial batch so the read pass sees every write.
            if (MB.MemoryList.Count > 0) IOInterface.PostMemory(ref MB);

            bool bError = false;
            int iStart = 0;
            string sError;
            for (int h = piStart; h < piMax; h++)
            {
                // Each read uses a freshly reset block holding one request, so ReturnMemory(h)
                // answers only that address.
                MB.Reset();

                MB.RequestMemory(h);
                if (!IOInterface.PostMemory(ref MB))
                {
                    MB.DebugDisplay();
                }

                // bError marks an open bad run starting at iStart, and the first good address
                // closes it. Example: 10 and 11 fail and 12 passes, printing BAD MEM: 10 to 11.
                if (MB.ReturnMemory(h) != 0xAAAAAAAA)
                {
                    if (!bError)
                    {
                        iStart = h;
                        bError = true;
                    }
                }
                else
                {
                    if (bError)
                    {
                        int iEnd = h - 1;
                        sError = "BAD MEM: " + iStart.ToString() + " to " + iEnd.ToString();
                        Console.WriteLine(sError);
                        bError = false;
                    }
                }

            }
            // A run still open after the loop ends at piMax-1.
            if (bError)
            {
                int iEnd = piMax - 1;
                sError = "BAD MEM: " + iStart.ToString() + " to " + iEnd.ToString();
                Console.WriteLine(sError);
                bError = false;
            }
            Console.WriteLine("FINISHED--------------");
            
        }

    }
}
