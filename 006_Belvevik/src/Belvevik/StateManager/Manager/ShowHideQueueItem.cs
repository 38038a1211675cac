using Belvevik.StateManager.Client;
using Belvevik.StateManager.Utils;

namespace Belvevik.StateManager.Manager
{
	public struct ShowHideQueueItem
	{
		public enum Type { HIDE_UI, SHOW_UI }

		public UIController _controller;
		public Type _type;

		public ShowHideQueueItem(UIController controller, Type type)
		{
			_controller = controller;
			_type = type;
			// Only a show resets the cache state; a hide item leaves the object unchanged.
			if (_type == Type.SHOW_UI)
			{
				// GO has been deactivated, there may be a chance that Awake has not yet been called on it.
				StateManagerUtils.SetGOCacheState(controller.gameObject, UIStateManagerContext.Instance.UIStateManager().UICacheManager.Mode);
			}
		}
	}
}
