/*
 * Single analytics event with MessagePack field numbers, plus helpers that turn it into a plain
 * dictionary, copy it, compare it with another event and print it. DupeIndex is -1 for a
 * standalone event; EventBatch.Compress points it at an earlier event in the same batch and clears
 * Name.
 */
using Cymetec.Platform.MessagePack;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec
{
	public class Event
	{
		/// <summary>
		/// The member numbers fix each field's position in the serialized form, so renumbering
		/// changes the encoding.
		/// </summary>
		[MessagePackMember(0)]
		public long Time { get; set; }

		[MessagePackMember(1)]
		public int Priority { get; set; }

		[MessagePackMember(2)]
		public int EventType { get; set; }

		[MessagePackMember(3)]
		public string Name { get; set; }

		[MessagePackMember(4)]
		public int DupeIndex { get; set; }

		[MessagePackMember(5)]
		public Dictionary<string, object> Parameters { get; set; }

		public Event()
		{
			DupeIndex = -1;
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Parameters is stored as the same dictionary instance, not a copy.
			dictionary["time"] = Time;
			dictionary["priority"] = Priority;
			dictionary["eventType"] = EventType;
			dictionary["name"] = Name;
			dictionary["duplicateIndex"] = DupeIndex;
			dictionary["properties"] = Parameters;
			return dictionary;
		}
		
		public Event Clone()
		{
			Event clone = new Event();

			clone.Time = this.Time;
			clone.Priority = this.Priority;
			clone.EventType = this.EventType;
			clone.Name = this.Name;
			clone.DupeIndex = this.DupeIndex;

			if (this.Parameters != null)
			{
				// The dictionary is new but its values are shared, so mutable parameter values are
				// not duplicated.
				clone.Parameters = new Dictionary<string, object>(this.Parameters.Count);
				
				foreach (KeyValuePair<string, object> kvp in this.Parameters)
				{
					clone.Parameters[kvp.Key] = kvp.Value;
				}
			}
			
			return clone;
		}
		
		public bool Matches(Event other)
		{
			bool result = false;
			
			// Here Parameters only has to be null on both events or present on both; the contents
			// are compared in the loop below.
			result = 
				Time == other.Time &&
				Priority == other.Priority &&
				EventType == other.EventType &&
				Name == other.Name &&
				DupeIndex == other.DupeIndex &&
				((this.Parameters == null && other.Parameters == null) ||
				 (this.Parameters != null && other.Parameters != null));
			
			if (!result)
			{
				Debug.Log("Event props don't match");
			}
			
			if (result && this.Parameters != null)
			{
				// Only this event's keys are walked, so a key that exists only in other does not
				// cause a mismatch.
				foreach (KeyValuePair<string, object> kvp in this.Parameters)
				{
					if (!other.Parameters.ContainsKey(kvp.Key))
					{
						Debug.Log("Only one event has the parameter " + kvp.Key + " but other doesn't");
						result = false;
						break;
					}
					
					// The != operator on object compares references, so boxed equal numbers reach
					// this branch. The other value is converted to this value's type before
					// Equals; for example, int 5 against long 5 converts to int 5 and matches.
					// Convert.ChangeType throws if no conversion exists.
					if (kvp.Value != other.Parameters[kvp.Key])
					{
						object otherValue = other.Parameters[kvp.Key];
						if (kvp.Value != null && otherValue != null)
						{
							object convertedOther = Convert.ChangeType(otherValue, kvp.Value.GetType());
							result = kvp.Value.Equals(convertedOther);
						}
						else
						{
							result = (kvp.Value == otherValue);
						}
						
						if (!result)
						{
							Debug.Log("Event parameter " + kvp.Key + "=[" + kvp.Value + "] doesn't match [" + other.Parameters[kvp.Key] + "]");
							break;
						}
					}
				}
			}
			
			return result;
		}
		
		public override string ToString()
		{
			return string.Format("[Event: Time={0}, Priority={1}, EventType={2}, Name={3}, DupeIndex={4}, Parameters={5}]",
			                     Time, Priority, EventType, Name, DupeIndex, Parameters);
		}

		public string Dump()
		{
			string dump = ToString() + "\n";
			foreach (KeyValuePair<string, object> p in Parameters)
			{
				dump += "\t" + p.Key + "=" + p.Value + "\n";
			}
			return dump;
		}
	}
}
