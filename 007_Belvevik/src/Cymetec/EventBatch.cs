/*
 * Batch of events sent together, tagged with device token, session, sequence and build type and
 * serialized by MessagePack member number. Clone copies the batch and clones each event.
 * ToDictionary builds nested plain dictionaries. Compress rewrites repeated events in place so
 * they reference their first occurrence, so clone first if the uncompressed batch is still needed.
 */
using System;
using System.Collections.Generic;
using Cymetec.Platform.MessagePack;
using UnityEngine;

namespace Cymetec
{
	public class EventBatch
	{
		[MessagePackMember(0)]
		public string DeviceToken { get; set; }
		[MessagePackMember(1)]
		public string Session { get; set; }
		[MessagePackMember(2)]
		public int Sequence { get; set; }
		[MessagePackMember(3)]
		public int BuildType { get; set; }
		[MessagePackMember(4)]
		public List<Event> Events { get; set; }

		public EventBatch()
		{
			Events = new List<Event>();
		}
		
		/// <summary>
		/// Each event is cloned, so Compress or other changes on the copy leave this batch's events
		/// untouched, though parameter values are shared.
		/// </summary>
		public EventBatch Clone()
		{
			EventBatch clone = new EventBatch();

			clone.DeviceToken = this.DeviceToken;
			clone.Session = this.Session;
			clone.Sequence = this.Sequence;
			clone.BuildType = this.BuildType;

			if (this.Events != null)
			{
				clone.Events = new List<Event>(this.Events.Count);
				
				foreach (Event item in this.Events)
				{
					clone.Events.Add(item.Clone());
				}
			}
			
			return clone;
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["deviceToken"] = DeviceToken;
			dictionary["session"] = Session;
			dictionary["sequence"] = Sequence;
			dictionary["buildType"] = BuildType;
			List<Dictionary<string, object>> eventList = new List<Dictionary<string, object>>();
			// The list is attached before it is filled, so "events" is an empty list rather than
			// null when Events is null.
			dictionary["events"] = eventList;
			if (Events != null)
			{
				foreach (Event item in Events)
				{
					eventList.Add(item.ToDictionary());
				}
			}
			return dictionary;
		}

		public void Compress ()
		{
			if (Events != null)
			{
				// Walking from the end keeps earlier events' names intact when they are matched,
				// and index 0 is never rewritten. Example: names A, B, A, A give events 3 and 2 a
				// DupeIndex of 0. After the first match Name is null, so later candidates no
				// longer equal it.
				for (int i = Events.Count - 1; i > 0; --i)
				{
					Event eventItem = Events [i];
					for (int j = 0; j < i; ++j)
					{
						Event candiDupe = Events [j];

						if (candiDupe.Name == eventItem.Name && candiDupe.EventType == eventItem.EventType) {
							eventItem.DupeIndex = j;
							eventItem.Name = null;

							// Keys shared with the earlier event are compared by value to decide
							// whether the later event drops them.
							foreach (var param in candiDupe.Parameters)
							{
						        object curValue = null;
						        if (eventItem.Parameters.TryGetValue(param.Key, out curValue))
						        {
									bool remove = false;
									if (param.Value == null && curValue == null) 
									{
										remove = true;
									}										
									else if (param.Value == null && curValue != null)
									{
										remove = false;
									}
									else if (param.Value != null && curValue == null)
									{
										remove = false;
									}
									else if (!param.Value.Equals(curValue))
									{
										remove = false;
									}
						            if (remove) {
										eventItem.Parameters.Remove(param.Key);
									}
						        }
							}
						}
					}
				}
			}
		}

		public override string ToString()
		{
			return string.Format("[EventBatch: DeviceToken={0}, Session={1}, Sequence={2}, BuildType={3}, Events.Count={4}]", DeviceToken, Session, Sequence, BuildType, Events.Count);
		}

		public string Dump()
		{
			string dump = ToString() + "\n";
			foreach (Event e in Events)
			{
				dump += "\t" + e.Dump() + "\n";
			}
			return dump;
		}
		
		public bool Matches(EventBatch other)
		{
			bool result = false;
			
			// Header fields and event counts are checked first. Events are then compared pairwise
			// in order, and the first mismatch stops the loop.
			result =
				DeviceToken == other.DeviceToken &&
				Session == other.Session &&
				Sequence == other.Sequence &&
				BuildType == other.BuildType &&
				Events.Count == other.Events.Count;
			
			if (!result)
			{
				Debug.Log("EventBatch props don't match");
			}
	
			if (result)
			{
				for (int i = 0; i < Events.Count; ++i)
				{
					if (!Events[i].Matches(other.Events[i]))
					{
						result = false;
						break;
					}
				}
			}
			
			return result;
		}
	}
}
