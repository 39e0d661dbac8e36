/*
 * Wraps an EventList as a simulation clock: callers schedule delegates by cycle count or by
 * seconds after the current time, and DoClock advances time, firing each event that falls due.
 * Frequency sets the seconds per cycle that cycle counts and DoClock(int) use.
 */
using System;

namespace RapidHDL
{
	/// <summary>
	/// Summary description for Clock.
	/// </summary>
	public class Clock
	{
		public MainClock MainClock;

		private EventList eventList;
		public RapidHardware RapidHardware;
		private double timeStep;

		public Clock(RapidHardware poRapidHardware)
		{
			RapidHardware = poRapidHardware;
			// At 3000 the step is 1/3000 s, so ScheduleClockEvent(3, e) fires e about 0.001 s
			// after now.
			Frequency = 3000;

			eventList = new EventList();
			MainClock = null;
		}

		public void Reset()
		{
			eventList.Reset();
		}

		public double TimeNow
		{
			get
			{
				return eventList.TimeNow;
			}
		}


		internal int Frequency
		{
			get
			{
				return Convert.ToInt32(1.0f / timeStep);
			}
			set
			{
				timeStep = 1.0f / Convert.ToDouble(value);
			}
		}

		public EventNode ScheduleClockEvent(long pClockCycles, ClockEvent pClockEvent)
		{
			double eventTime = pClockCycles * timeStep;

			return ScheduleClockEvent(eventTime, pClockEvent);
		}

		public EventNode ScheduleClockEvent(double pTimeDelta, ClockEvent pClockEvent)
		{
			// The delay must be positive; the assertion checks this only in debug builds.
			System.Diagnostics.Debug.Assert(pTimeDelta > 0);

			double eventTime = eventList.TimeNow + pTimeDelta;

			return eventList.InsertClockEvent(eventTime, pClockEvent);
		}

		public void UnlinkNode(EventNode pEventNode)
		{
			eventList.UnlinkNode(pEventNode);
		}

		public void DoClock(double pSeconds)
		{
			eventList.DoClockEvents(eventList.TimeNow + pSeconds);
		}

		/// <summary>
		/// Each step is a separate DoClock(double) call, so events fire in one-step batches.
		/// </summary>
		public void DoClock(int pSteps)
		{
			for (int i = 0; i < pSteps; i++)
			{
				DoClock(timeStep);
			}
		}

		public double SecondsNow
		{
			get 
			{
				return (eventList.TimeNow);
			}
		}

		public delegate void ClockEvent(double timeNow);
	}
}
