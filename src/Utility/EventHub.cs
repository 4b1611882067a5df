using System;

namespace Syteto.SQLTester.Utility
{
	/// <summary>
	/// Arguments that are passed to event handler callbacks, registered to an event.
	/// </summary>
	public class EventDetailsArgs : EventArgs 
	{  
		/// <summary>
		/// Constructor
		/// </summary>
		public EventDetailsArgs(String key)
		{
			this.EventKey = key;
		}

		/// <summary>
		/// Key of the event that fired.
		/// This is helpful for callee to determine that which event it is.
		/// </summary>
		public String EventKey { get; private set; }
	}

    /// <summary>
    /// Internal class used to box up the details of one event,
    /// i.e. its unique key and underlying EventHandler.
    /// </summary>
    internal class EventDispatcher
    {
		/// <summary>
		/// Unique key associated with this custom Event
		/// </summary>
        public String EventKey;
		/// <summary>
		/// Underlying framework event
		/// </summary>
        public EventHandler<EventDetailsArgs> OnFire = null;

		/// <summary>
		/// Constructor
		/// </summary>
        public EventDispatcher(String key) 
        {
        	EventKey = key;
        	OnFire = null;
        }
    }

	/// <summary>
	/// This class implements an event-hub which is useful when one wants to
	/// implement publish-subscribe model in their .NET windows app.
	/// 
	/// e.g usage: Message Bus that allows one to decouple their two .cs files and
	/// be able to send notifications.
	/// 
	/// Notes: callbacks are invoked on the same thread that the event was fired.
	/// In other words, the callee checks the property and acts upon it, possible interacting with any native widgets etc.
	/// </summary>
	public class EventHub
	{
        /// <summary>
        /// Dictionary of item
        /// </summary>
        static System.Collections.Generic.Dictionary<String, EventDispatcher> Items = new System.Collections.Generic.Dictionary<String, EventDispatcher>();
		
		/// <summary>
		/// Subscribes a callee to an event.
		/// 
		/// <param name="eventKey">Comma separated values, registers callee to multiple events. Case insensitive</param>
		/// <param name="callee">Callee function</param>
		/// </summary>
		public static void Subscribe(String eventKey, EventHandler<EventDetailsArgs> callee)
		{
			var keys = eventKey.Split(new char[] {','});
			foreach(String key in keys)
			{
				String uniKey = key.Trim().ToUpperInvariant();
				
                lock(EventHub.Items)
                {
	                EventDispatcher evt = null;
					if(EventHub.Items.ContainsKey(uniKey))
					{ 
						evt = EventHub.Items[uniKey];
					}
					else
					{
						evt = new EventDispatcher(uniKey);
						EventHub.Items.Add(uniKey, evt);
					}
					evt.OnFire += callee;
                }
            }
		}
		
		/// <summary>
		/// Unsubscribe the callee, from an event
		/// 
		/// <param name="eventKey">Comma separated values, unregisters callee from multiple events</param>
		/// </summary>
		public static void Unsubscribe(String eventKey, EventHandler<EventDetailsArgs> callee)
		{
			var keys = eventKey.Split(new char[] {','});
			foreach(String key in keys)
			{
				String uniKey = key.Trim().ToUpperInvariant();
				lock(EventHub.Items)
                {
					if(EventHub.Items.ContainsKey(uniKey))
					{ 
						EventDispatcher evt = EventHub.Items[uniKey];
						evt.OnFire -= callee;
					}
                }
			}
		}

		/// <summary>
		/// Dispatch an event in the local-event-hub.
		/// The hub notifies the registered callbacks synchronously,
		/// on the calling thread.
		/// </summary>		
		public static void FireEvent(Object sender, String eventKey)
		{
			EventDispatcher evt = null;
			String uniKey = eventKey.Trim().ToUpperInvariant();
			lock(EventHub.Items)
			{
				if(EventHub.Items.ContainsKey(uniKey))
				{ 
					evt = EventHub.Items[uniKey];
				}
			}
			// Read once, so a handler removed on another thread cannot leave a null to call.
			EventHandler<EventDetailsArgs> onFire = evt != null ? evt.OnFire : null;
			if(onFire != null)
			{
				EventDetailsArgs args = new EventDetailsArgs(eventKey);
				onFire(sender, args);
			}
		}
	}
}
