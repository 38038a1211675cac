using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace Kotr.Notifications.Tasks.Actions
{
	/// <summary>
	/// Wait for when the scene changes to the world map and camera is centered over the map point
	/// </summary>
	[Category("KOTR")]
	[Description("Wait for scene to change to the world map and camera to be centered over the map point")]
	public class WaitUntilProvenceChangedActionTask : ActionTask
	{
		private TransitionManager TransitionManager
		{
			get
			{
				if (blackboard == null)
				{
					return null;
				}
				return blackboard.GetValue<TransitionManager>("TransitionManager");
			}
		}

		protected override string OnInit()
		{
			Logger.LogUi(LogLevel.INFO, this.GetType().Name + "::Init");
			return null;
		}

		/// <summary>
		/// Polls each frame until the current scene name is exactly "worldmap"; the comparison is
		/// case-sensitive.
		/// </summary>
		protected override void OnUpdate()
		{
			if (TransitionManager == null)
			{
				EndAction(false);
				return;
			}

			if (TransitionManager.GetCurrentSceneName().Equals("worldmap"))
			{
				EndAction(true);
				return;
			}
		}
	}
}
