/*
 * Relays commander state change requests, keyed by an integer commander ID, to every handler
 * subscribed to one shared static delegate.
 */
using UnityEngine;

namespace Belvevik.Kotr.Events
{
	/// <summary>
	/// Class: Commander
	/// 
	/// Handles commander state change requests
	/// </summary>
	class Commander
	{
		/// <summary>
		/// commander state change Callbacks
		/// </summary>
		public delegate void CommanderStateChangeRequested(int commanderID);
		static CommanderStateChangeRequested OnCommanderStateChangeRequested;
		public static event CommanderStateChangeRequested OnCommanderStateChangeRequestedDelegate
		{
			add
			{
				// Removing first keeps each handler registered once, so subscribing twice still
				// gives one call per trigger.
				OnCommanderStateChangeRequested -= value;
				OnCommanderStateChangeRequested += value;
			}
			remove
			{
				OnCommanderStateChangeRequested -= value;
			}
		}

		public static void TriggerOnCommanderStateChangeRequest(int commanderID)
		{
			if(OnCommanderStateChangeRequested != null)
			{
				OnCommanderStateChangeRequested(commanderID);
			}
		}
	}
}
