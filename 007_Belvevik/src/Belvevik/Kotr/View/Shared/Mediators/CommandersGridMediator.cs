/*
 * Keeps a commanders grid in step with commander data. The constructor registers events and a
 * commander listener, then fills the grid once from every commander for the current platform mask.
 * After that, each commander update from the service is pushed to the grid one at a time, and
 * OnDestroy removes the listener.
 */
#region

using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility;
using UnityEngine;

#endregion

namespace Belvevik.Kotr.View.Shared.Mediators
{
	/// <summary>
	///     Event Listeners for Commander Grids
	/// </summary>
	public class CommandersGridMediator : BaseMediator
	{
		#region Data

		private CommandersGrid _ui;

		#endregion
		#region Constructor

		/// <summary>
		///     Create a CommandersGridMediator for a View
		/// </summary>
		/// <param name="ui">CommandersGrid to facilitate events for</param>
		public CommandersGridMediator(CommandersGrid ui)
		{
			_ui = ui;
			RegisterEvents();
			CommanderService.RegisterCommanderListener(OnCommanderServerUpdate);
			SetGridData();
		}

		#endregion

		#region Public Members

		public override void OnDestroy()
		{
			base.OnDestroy();
			CommanderService.UnRegisterCommanderListener(OnCommanderServerUpdate);
		}

		public override void RegisterEvents()
		{
			base.RegisterEvents();
		}

		private void SetGridData()
		{
			// Each commander is pushed on its own through the same UpdateCommanderFromModel call
			// used for later server updates.
			List<CommanderData> commanders = CommanderService.GetAllCommanders(Utilities.GetCurrentPlatformMask());
			for (int i = 0; i < commanders.Count; i++)
			{
				_ui.UpdateCommanderFromModel(commanders[i]);
			}
		}

		private void OnCommanderServerUpdate(CommanderData commander)
		{
			_ui.UpdateCommanderFromModel(commander);
		}
		#endregion
	}
}
