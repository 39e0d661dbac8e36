/*
 * Keeps pending clock events in a time-ordered doubly linked list and advances simulated time
 * through them. firstNode is the earliest event, and BackEventNode leads to later ones.
 * ForwardEventNode leads back toward earlier ones, and lastNode is the latest. Clock inserts
 * through InsertClockEvent, removes through UnlinkNode and moves time forward with DoClockEvents.
 */
using System;

namespace RapidHDL
{
	/// <summary>
	/// Summary description for EventList.
	/// </summary>
	class EventList
	{
		

		private EventNode firstNode;
		private EventNode lastNode;
		
		/// <summary>
		/// End time of the last DoClockEvents call that had events pending. A pending event earlier
		/// than this is rejected.
		/// </summary>
		private double lastTimeNow = 0;
		private double timeNow = 0;

		public double TimeNow
		{
			get
			{
				return timeNow;
			}
			set
			{
				timeNow = value;
			}
		}

		public void UnlinkNode(EventNode pEventNode)
		{
			try
			{
				if (pEventNode == firstNode)
					firstNode = pEventNode.BackEventNode;
				if (pEventNode == lastNode)
					lastNode = pEventNode.ForwardEventNode;

				if (pEventNode.ForwardEventNode != null)
					pEventNode.ForwardEventNode.BackEventNode = pEventNode.BackEventNode;
				if (pEventNode.BackEventNode != null)
					pEventNode.BackEventNode.ForwardEventNode = pEventNode.ForwardEventNode;
           
				pEventNode.ForwardEventNode = null;
				pEventNode.BackEventNode = null;
			}
			catch
			{}
		}

		public EventNode InsertClockEvent(double pEventTime, Clock.ClockEvent pClockEvent)
		{
			EventNode enTemp = new EventNode(pEventTime, pClockEvent);
			
			if (firstNode == null) // First Node
			{
				firstNode = enTemp;
				lastNode = enTemp;

				return enTemp;
			}
			else
				if (lastNode.EventTime <= pEventTime) // Puts it at the end
			{
				lastNode.BackEventNode = enTemp;
				enTemp.ForwardEventNode = lastNode;

				lastNode = enTemp;

				return enTemp;
			}
			else
				if (firstNode.EventTime > pEventTime) // Puts it at the beginning
			{
				firstNode.ForwardEventNode = enTemp;
				enTemp.BackEventNode = firstNode;

				firstNode = enTemp;

				return enTemp;
			}
			else
				if (firstNode.EventTime == pEventTime && firstNode.BackEventNode.EventTime > pEventTime)
			{
				enTemp.ForwardEventNode = firstNode;
				enTemp.BackEventNode = firstNode.BackEventNode;

				if (firstNode.BackEventNode != null)
					enTemp.BackEventNode.ForwardEventNode = enTemp;
				firstNode.BackEventNode = enTemp;

				return enTemp;
			}
			else // Inserts the new node in chronological order
			{
				EventNode enPointer;

				// Traverses from the end because it's probably close to the end
				enPointer = lastNode;
				// Walks toward earlier events until it reaches one at or before the new time, then
				// links the new node just after it, so equal times again keep insertion order.
				while (enPointer.EventTime > pEventTime)
				{
					enPointer = enPointer.ForwardEventNode;
				}

				enTemp.ForwardEventNode = enPointer;
				enTemp.BackEventNode = enPointer.BackEventNode;

				if (firstNode.BackEventNode != null)
					enTemp.BackEventNode.ForwardEventNode = enTemp;
				enTemp.BackEventNode.ForwardEventNode = enTemp;
				enPointer.BackEventNode = enTemp;

				return enTemp;
			}
		}

		public void DoClockEvents(double pEndTime)
		{
			if (firstNode == null)
			{
				timeNow = pEndTime;
				return;
			}

			if (firstNode.EventTime < lastTimeNow)
				throw new System.Exception("You can't turn back time.");

			lastTimeNow = pEndTime;
			// firstNode is read again on each pass, so events a callback schedules at or before
			// pEndTime also fire in this call. With events at 0.001 and 0.003 and pEndTime 0.002,
			// only the first fires; it sees timeNow 0.001, and timeNow then ends at 0.002.
			while (firstNode.EventTime <= pEndTime)
			{
				// Set before the call so the callback sees its own event time, and anything it
				// schedules is relative to that time.
				timeNow = firstNode.EventTime;

				firstNode.DoClockEvent(timeNow);
				// Unlinks the fired head before the loop tests the next one.
				firstNode = firstNode.BackEventNode;
				if (firstNode == null)
					break;
				firstNode.ForwardEventNode= null;
			}
			timeNow = pEndTime;
		}

		public void Reset()
		{
			lastTimeNow = 0;
			timeNow = 0;

			while (firstNode != null)
			{
				EventNode enTemp = firstNode;
				firstNode = firstNode.BackEventNode;
				enTemp.BackEventNode = null;
				enTemp.ForwardEventNode = null;
			}

			firstNode = null;
			lastNode = null;
		}
	}
}
