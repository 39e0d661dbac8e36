/*
 * Holds one scheduled clock event: its fixed firing time, the delegate to run, and the two links
 * EventList uses to chain nodes in time order. Forward points toward earlier events and Back
 * toward later ones.
 */
namespace RapidHDL
{
	/// <summary>
	/// Summary description for EventNode.
	/// </summary>
	public class EventNode
	{
		private EventNode forwardEventNode;
		private EventNode backEventNode;

		private double eventTime;
		private Clock.ClockEvent clockEvent;

		public EventNode ForwardEventNode
		{
			get
			{
				return forwardEventNode;
			}
			set
			{
				forwardEventNode = value;
			}
		}

		public EventNode BackEventNode
		{
			get 
			{	
				return backEventNode;
			}
			set
			{
				backEventNode = value;
			}
		}

		public double EventTime
		{
			get
			{
				return eventTime;
			}
		}

		public void DoClockEvent(double pTimeNow)
		{
			clockEvent(pTimeNow);
		}

		public EventNode(double pEventTime, Clock.ClockEvent pClockEvent)
		{
			eventTime = pEventTime;
			clockEvent = pClockEvent;
		}

	}
}
