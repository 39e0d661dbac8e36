namespace RapidHDL {
using System.Runtime.InteropServices;
using System.ComponentModel;

public class Timer {
    long lStart;
    long lEnd;
    long lFrequency;
    bool bStop;
    #region Native Methods

/// <summary>
/// Retrieves the current value of the high-resolution performance counter.
/// </summary>
/// <param name="lpPerformanceCount">A variable to be filled with the number of ticks at the current moment</param>
/// <returns>If the function succeeds, the return value is nonzero. If no high-resolution performance counter exists, 
/// the return value is zero. </returns>
[DllImport("Kernel32.dll")]
static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

/// <summary>
/// Retrieves the frequency of the high-resolution performance counter.
/// </summary>
/// <param name="lpFrequency">A variable to be filled with the number of ticks in one second</param>
/// <returns>If the function succeeds, the return value is nonzero. If no high-resolution performance counter 
/// exists, the return value is zero.</returns>
[DllImport("Kernel32.dll")]
static extern bool QueryPerformanceFrequency(out long lpFrequency);
#endregion

    public Timer() {
        lStart=0;
        lEnd=0;
        bStop=true;
        // Fails construction where no high-resolution counter exists, so Duration never divides by
        // a zero frequency.
        if (!QueryPerformanceFrequency(out lFrequency)) {
            throw new Win32Exception();
        }

    }
    public void Start() {
        // Yields the rest of the time slice before sampling the start count.
        System.Threading.Thread.Sleep(0);
        QueryPerformanceCounter(out lStart);
        bStop=false;
    }
    public void Stop() {
        QueryPerformanceCounter(out lEnd);
        bStop=true;
    }
    public double Duration {
        get {
            // While running, Duration reads the live counter; after Stop it reports the fixed
            // interval in seconds.
            if (bStop==false) QueryPerformanceCounter(out lEnd);
            return (double)(lEnd-lStart)/(double)lFrequency;
        }
    }
}
}
