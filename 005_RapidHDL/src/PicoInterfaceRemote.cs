/*
 * Drives a remote FPGA board through the PicoIOSvc SOAP client: each FPGAInterface override
 * forwards to one blocking web-service call and keeps the inherited bClockRunning flag and
 * lClockCycles count in step. Start must run first, since it attaches the bitstream and resets the
 * board.
 */
using System;

namespace RapidHDL
{
    class PicoInterfaceRemote : RapidHDL.FPGAInterface
    {
        private PicoIOSvc PicoIORemote;

        public PicoInterfaceRemote(string pstrRemoteFGPAServer)
        {
            PicoIORemote = new PicoIOSvc(pstrRemoteFGPAServer);
        }

        public override bool StartClock()
        {
            bClockRunning = true;
            PicoIORemote.StartClock();
            return true;
        }

        public override bool StopClock()
        {
            bClockRunning = false;
            PicoIORemote.StopClock();
            return true;
        }

        public override bool Go(int piClockCycles)
        {
            bClockRunning = false;
            PicoIORemote.StartClockCycles(piClockCycles);
            // Cycles add up across calls: after Reset, Go(10) then Go(5) leaves lClockCycles at
            // 15.
            lClockCycles += piClockCycles;
            return true;
        }

        public override int ReadMemory(int piAddress)
        {
            bClockRunning = false;
            return PicoIORemote.Read(piAddress);
        }

        public override Boolean WriteMemory(int piAddress, int piValue)
        {
            bClockRunning = false;

            // WriteData carries only the value, so the address must be stored first for the write
            // to land there.
            PicoIORemote.StoreAddress(piAddress);
            PicoIORemote.WriteData(piValue);
            return true;
        }



        public override string Start()
        {
            lClockCycles = 0;
            bClockRunning = false;

            string strAttachResult = PicoIORemote.Attach("cfbase.bit");
            PicoIORemote.Reset();
            // These 50 cycles run after the count is zeroed but are not added to lClockCycles.
            PicoIORemote.StartClockCycles(50);
            return strAttachResult;
        }

        public override bool Stop()
        {
            bClockRunning = false;
            return base.Stop();
        }

        public override bool Reset()
        {
            bClockRunning = false;
            lClockCycles = 0;
            PicoIORemote.Reset();
            return true;
        }
    }
}
