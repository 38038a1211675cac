#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using UnityEngine;

#endregion

namespace Belvevik.Kotr.View.Shared.Mediators
{
	/// <summary>
	///     Event Listeners for Commander Unlock views
	/// </summary>
	public class CommanderUnlockMediator : BaseMediator
	{
		#region Data

		private CommanderUnlock _ui;

		#endregion
		#region Constructor

		/// <summary>
		///     Create a CommanderUnlockMediator for a View
		/// </summary>
		/// <param name="ui">CommanderUnlock to facilitate events for</param>
		public CommanderUnlockMediator(CommanderUnlock ui)
		{
			_ui = ui;
			// Registers in the constructor, so no separate RegisterEvents call is needed.
			RegisterEvents();
		}

		#endregion

		#region Public Members

		public override void RegisterEvents()
		{
			base.RegisterEvents();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}
		#endregion
	}
}
