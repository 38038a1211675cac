/*
 * NodeCanvas action that reads the kingdom level from the SettlementService in KotrContext and
 * writes it into a blackboard variable. It then succeeds in the same frame.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace Kotr.Notifications.Tasks.Actions
{
	/// <summary>
	/// Set the current kingdom level into a Blackboard variable
	/// </summary>
	[Category("KOTR")]
	[Description("Set current kingdom level into a Blackboard variable")]
	public class SetKingdomLevelActionTask : ActionTask
	{
		[BlackboardOnly]
		public BBParameter<int> playerLevel;
		
		private SettlementService SettlementService
		{
			get
			{
				if (KotrContext.Instance == null || KotrContext.Instance.ServerContext == null)
				{
					return null;
				}
				return KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
			}
		}

        protected override void OnExecute()
		{
			// Writes by the linked variable's name rather than through playerLevel.value.
			// BlackboardOnly keeps the parameter tied to a blackboard variable.
			this.blackboard.SetValue(playerLevel.name, SettlementService.GetLevel());
			EndAction(true);
		}
	}
}
