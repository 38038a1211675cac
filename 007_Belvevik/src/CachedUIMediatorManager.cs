using System.Collections.Generic;
using Belvevik.Shared.UI.API;
using UnityEngine;

public class CachedUIMediatorManager : MonoBehaviour 
{
	[SerializeField] private bool _gatherWidgetsOnStart;
	
	private List<IMediatedWidget> _widgets = new List<IMediatedWidget>();
	
	private void Start()
	{
		if (_gatherWidgetsOnStart)
		{
			InitWidgetList();
		}
	}
	
	/// <summary>
	/// Tears down the mediators before the widget list is cleared, because clearing first would
	/// leave them alive.
	/// </summary>
	private void OnDestroy()
	{
		ResetMediators();
		_widgets.Clear();
	}
	
	/// <summary>
	/// Includes inactive children. The list is rebuilt from scratch, in reverse component order.
	/// </summary>
	public void InitWidgetList()
	{
		_widgets.Clear();
		
		Component[] scripts = gameObject.GetComponentsInChildren<Component>(true);
		for (int ii = scripts.Length - 1; ii >= 0; --ii)
		{
			if (scripts[ii] is IMediatedWidget)
			{
				IMediatedWidget component = (IMediatedWidget)scripts[ii];
				_widgets.Add(component);
			}
		}
	}
	
	public void CreateMediators()
	{
		foreach (IMediatedWidget widget in _widgets)
		{
			// Kill any mediator previously in use, just for safety's sake
            // Without calling DestroyWidgetMediator() here, ReinitWidgetMediator
            // does not kick in, and only creates another mediator.
            widget.DestroyWidgetMediator();

            // could already be set up through UI clean up and re-show
			widget.InitWidgetMediator();
        }
	}
	
	public void ResetMediators()
	{
		foreach (IMediatedWidget widget in _widgets)
		{
			widget.DestroyWidgetMediator(); // kill stuff
        }
	}
}
