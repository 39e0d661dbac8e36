using System;

using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Imaging;

namespace RapidHDL
{
    /// <summary>
    /// Defines a base class for a FPGA interface. Allows standardized access to FPGA hardware, objects.
    /// </summary>
    public class FPGAInterface
    {
        /// <summary>
        /// Number of clock cycles generated since start or last reset.
        /// </summary>
        protected long lClockCycles;

        /// <summary>
        /// Counted only by Go and Reset in this class. An override that skips the base call leaves
        /// it unchanged.
        /// </summary>
        public long ClockCycles
        {
            get {return this.lClockCycles;}
        }

        /// <summary>
        /// Indicates whether the hardware clock is running.
        /// </summary>
        /// <returns>True if the hardware clock is running, false if the hardware is halted.</returns>
		public virtual bool IsClockRunning()
		{
			// Nothing in this class sets bClockRunning, so the base reports false unless a
			// subclass sets it.
			return this.bClockRunning;
		}

        /// <summary>
        /// Indicates whether the hardware clock is running.
        /// </summary>
        protected bool bClockRunning = false;

        /// <summary>
        /// Start hardware clock.
        /// </summary>
        /// <returns>Always returns true.</returns>
		public virtual bool StartClock()
		{
			// The base has no hardware, so starting and stopping the clock do nothing and report
			// success.
			return true;
		}

        /// <summary>
        /// Stop Hardware Clock.
        /// </summary>
        /// <returns>Always returns true.</returns>
		public virtual bool StopClock()
		{
			return true;
		}

        /// <summary>
        /// Read a single location in FPGA Memory.
        /// </summary>
        /// <param name="piAddress">Address to read.</param>
        /// <returns></returns>
        public virtual int ReadMemory(int piAddress)
        {
            // The base returns -1 because it has no memory to read.
            return -1;
        }

        /// <summary>
        /// Write a single integer value to FPGA memory.
        /// </summary>
        /// <param name="piAddress"></param>
        /// <param name="piValue"></param>
        /// <returns></returns>
        public virtual bool WriteMemory(int piAddress, int piValue)
        {
            return false;
        }

        /// <summary>
        /// Reset FPGA Hardware.
        /// </summary>
        /// <returns>False.</returns>
		public virtual bool Reset()
		{
            // Clears the cycle count, then reports false because the base resets no hardware.
            lClockCycles = 0;

		    return false;
		}

        /// <summary>
        /// Turn clock on for a set number of cycles. This setion blocks and does not return until all clock cycles have been generated.
        /// </summary>
        /// <param name="piClockCycles">Cylcles to step through.</param>
        /// <returns>Returns False.</returns>
		public virtual bool Go(int piClockCycles)
		{
		    // Only advances the count; no clock is generated here. A negative piClockCycles lowers
		    // it.
		    lClockCycles += piClockCycles;
			return false;
		}

        /// <summary>
        /// Defines a FPGA hardware interface startup routine.
        /// </summary>
        /// <returns></returns>
		public virtual string Start()
		{
			// The base only returns this message.
			return "No FPGA interface defined";
		}

        /// <summary>
        /// FPGA hardware shutdown.
        /// </summary>
        /// <returns>False</returns>
		public virtual bool Stop()
		{
	        return false;
		}
    }
}
