/*
 * Delegates the app supplies: the manager instance, a GameObject's depth, the cache parent.
 */
using UnityEngine;
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Client
{
	public delegate IUIStateManager AppGetUIStateManagerInstanceHook();
	public delegate float AppCalcGameObjectDepthHook(GameObject go);
	public delegate Transform AppGetUICacheParentHook();
}
