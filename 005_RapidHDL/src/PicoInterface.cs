/*
 * An FPGAInterface that forwards clock, reset and memory calls to the static PicoIO API. It keeps
 * its own running flag and cycle total. Go adds the requested cycles to the total, and every call
 * except StartClock clears the running flag.
 */
using System;
using RapidHDL;

namespace RapidHDL
{
    class PicoInterface: FPGAInterface
    {
  
        //For Scripts And Control
        public override Boolean StartClock()
        {
            bClockRunning = true;
            global::PicoInterface.PicoIO.StartClock();
            return true;
        }

        public override Boolean StopClock()
        {
            bClockRunning = false;
            global::PicoInterface.PicoIO.StopClock();
            return true;
        }

        public override Boolean Go(int piClockCycles)
        {
            bClockRunning = false;
            global::PicoInterface.PicoIO.StartClock(piClockCycles);
            // Only Go adds to the cycle total; free-running clock time is not counted.
            lClockCycles += piClockCycles;
            return true;
        }

        //SignalSource and SignalView Interface
        public override int ReadMemory(int piAddress)
        {
            bClockRunning = false;
            return global::PicoInterface.PicoIO.Read(piAddress);
        }

        public override Boolean WriteMemory(int piAddress, int piValue)
        {
            bClockRunning = false;
            global::PicoInterface.PicoIO.StoreAddress(piAddress);
            global::PicoInterface.PicoIO.WriteData(piValue);
            return true;
        }

        public override string Start()
        {
            lClockCycles = 0;
            bClockRunning = false;
            string sResult = global::PicoInterface.PicoIO.Attach("cfbase.bit");
            global::PicoInterface.PicoIO.Reset();
            // These 50 cycles run after lClockCycles was zeroed and are not added to it.
            global::PicoInterface.PicoIO.StartClock(50);
            return sResult;
        }

        public override Boolean Stop()
        {
            bClockRunning = false;
            return base.Stop();
        }

        public override Boolean Reset()
        {
            bClockRunning = false;
            lClockCycles = 0;
            global::PicoInterface.PicoIO.Reset();
            return true;
        }
    }
}
