/*
 * Keeps the stack of open UI controllers and the z range they sit in, and builds background box
 * colliders that block clicks behind the topmost panel. SetupBackgroundBlocker must run first. It
 * creates right, left and top colliders that frame a HUD rectangle at the bottom of the screen,
 * plus a separate HUD collider, each with a hidden tinted debug sprite.
 * SetBackgroundBlockerPosition and UpdateBackgroundBlockerPositionAfterHide then move those
 * colliders in z to follow a chosen panel. Depending on FullscreenBlocker, they use either the
 * layout around the HUD or a single full-screen collider. Screen and HUD sizes are cached in
 * fields so later layout calls can reuse them.
 */
using System.Collections.Generic;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Utils;
using UnityEngine;

namespace Belvevik.StateManager.Manager
{
	public class UIStack
	{
		/// <summary>
		/// Added to every collider z set by SetBackgroundBlockerPosition and SetHudBlockerInUse, so
		/// the blockers sit this far along z from the panel or HUD position they follow.
		/// </summary>
		private static float BGClickOffset = 50f;

		public List<ShowHideQueueItem> ShowHideQueue { get; set; }

		public Stack<UIController> Stack { get; set; }

		public float StartZPos { get; set; }

		public float EndZPos { get; set; }

		/// <summary>
		/// Z of the panel the blockers last followed. Clear resets it to StartZPos, and the HUD
		/// collider uses it while the HUD is not in use.
		/// </summary>
		public float CurrZPos { get; protected set; }

		public float MaxZPerUI { get; protected set; }

		public float HudZPos { get; protected set; }

		public float MinZPerUI { get; protected set; }

		/// <summary>
		/// True selects the single left collider stretched over the whole screen; false selects the
		/// four-part layout around the HUD. Clear resets it to true.
		/// </summary>
		public bool FullscreenBlocker { get; set; }

		private GameObject _bgGameObject;
		private GameObject _collidersHolder;
		private BoxCollider _leftBgCollider;
		private BoxCollider _rightBgCollider;
		private BoxCollider _topBGCollider;
		private BoxCollider _hudCollider;

		/// <summary>
		/// Cached HUD rectangle and screen size. The layout places the HUD on the bottom edge,
		/// starting hudXPos from the left screen edge.
		/// </summary>
		int _hudXPos;
		private int _hudWidth;
		private int _hudHeight;
		private float _activeScreenWidth;
		private float _activeScreenHeight;
		/// <summary>
		/// When true the HUD collider follows HudZPos instead of CurrZPos.
		/// </summary>
		private bool _inUse;

		private bool _leftOnlyMode;

		/// <summary>
		/// One debug sprite per collider: 0 right, 1 left, 2 top, 3 HUD, each tinted with the
		/// matching entry of _colliderColors.
		/// </summary>
		private SpriteRenderer[] _debugRenderers = new SpriteRenderer[4];
		private Color[] _colliderColors = new Color[4];

		public Sprite BGVisualAsset { set
		{
			// Only reaches renderers that already exist. SetupBackgroundBlocker creates new ones
			// without a sprite, so this must be set again after each rebuild.
			foreach(SpriteRenderer spr in _debugRenderers)
			{
				if(spr != null)
				{
					spr.sprite = value;
				}
			}
		}}

		public bool BGVisualDebugMode { set
		{
			foreach(SpriteRenderer spr in _debugRenderers)
			{
				if(spr != null)
				{
					spr.enabled = value;
					spr.gameObject.SetActive(value);
				}
			}
		}}

		public UIStack(float backZPos, float frontZPos, float minZSpacePerUI, float zMaxSpacePerUI, float hudZPos)
		{
			Stack = new Stack<UIController>();
			StartZPos = backZPos;
			EndZPos = frontZPos;
			MaxZPerUI = zMaxSpacePerUI;
			MinZPerUI = minZSpacePerUI;
			HudZPos = hudZPos;
			ShowHideQueue = new List<ShowHideQueueItem>();

			_colliderColors[0] = new Color(1,0,0,0.25f);
			_colliderColors[1] = new Color(0,1,0,0.25f);
			_colliderColors[2] = new Color(0,0,1,0.25f);
			_colliderColors[3] = new Color(1,0,1,0.25f);

			// Runs before any blocker exists, so its debug-mode reset finds only null renderers
			// and does nothing.
			Clear();
		}

		public void Clear()
		{
			CurrZPos = StartZPos;
			Stack.Clear();
			ShowHideQueue.Clear();
			FullscreenBlocker = true;
			BGVisualDebugMode = false;
		}

		private void AddSpriteRenderer(GameObject go, int index, Vector4 posDim)
		{
			GameObject spriteRendererHolder = new GameObject("debugsprite");
			spriteRendererHolder.transform.SetParent(go.transform);
			StateManagerUtils.ResetTransform(spriteRendererHolder);

			SpriteRenderer sr = spriteRendererHolder.AddComponent<SpriteRenderer>();
			// The sprite starts hidden; BGVisualDebugMode shows it.
			sr.enabled = false;
			sr.gameObject.SetActive(false);
			sr.color = _colliderColors[index];

			_debugRenderers[index] = sr;
			
			UpdateSpriteRendererTransform(index, posDim);
		}

		private void UpdateSpriteRendererTransform(int index, Vector4 posDim)
		{
			_debugRenderers[index].transform.localPosition = new Vector3(posDim.x, posDim.y, 0);
			// The sprite scale is half of the width and height held in posDim.z and posDim.w,
			// while the collider uses the full size.
			_debugRenderers[index].transform.localScale = new Vector3(posDim.z*0.5f, posDim.w*0.5f, 1);
		}

		public void SetupBackgroundBlocker(int hudXPos, int hudWidth, int hudHeight, float activeScreenWidth, float activeScreenHeight, bool inUse)
		{
			_hudXPos = hudXPos;
			_hudWidth = hudWidth;
			_hudHeight = hudHeight;
			_activeScreenWidth = activeScreenWidth;
			_activeScreenHeight = activeScreenHeight;
			SetHudBlockerInUse(inUse);

			int halfScreenW = Mathf.RoundToInt(_activeScreenWidth/2);
			int halfScreenH = Mathf.RoundToInt(_activeScreenHeight/2);

			// Any earlier blocker is destroyed before building, so repeated calls replace the
			// colliders rather than adding more.
			DestroyBackgroundBlocker();
			GameObject center = GameObject.FindWithTag(CachedSceneAnchors.CENTER_STR);
			// Without an object carrying the center tag, the method returns with all collider
			// fields null. SetBackgroundBlockerPosition and SetFullScreenBlockers need them set.
			if(!center)
			{
				return;
			}

			_bgGameObject = new GameObject(UIStateManagerBackground.BACKGROUND_GO_NAME);
			_bgGameObject.transform.parent = center.transform;
			StateManagerUtils.ResetTransform(_bgGameObject, Vector3.zero);

			_collidersHolder = new GameObject("CollidersHolder");
			_collidersHolder.transform.parent = _bgGameObject.transform;
			_collidersHolder.transform.localPosition = Vector3.zero;
			_collidersHolder.transform.localScale = Vector3.one;
			StateManagerUtils.ResetTransform(_collidersHolder, new Vector3(0,0,StartZPos+1));

			#region Right

			// Example on a 1920x1080 screen with hudXPos 600, hudWidth 720 and hudHeight 200:
			// rightWidth is 600, so the center x is 960-300=660 and the collider spans 360..960.
			int rightWidth = Mathf.RoundToInt(_activeScreenWidth) - hudXPos - hudWidth;

			GameObject rightGameObject = new GameObject("rightCollider");
			rightGameObject.transform.parent = _collidersHolder.transform;
			rightGameObject.transform.localPosition = Vector3.zero;
			rightGameObject.transform.localScale = Vector3.one;

			_rightBgCollider = rightGameObject.AddComponent<BoxCollider>();
			_rightBgCollider.enabled = true;
			_rightBgCollider.center = new Vector3(halfScreenW - rightWidth/2f, 0, 0);
			_rightBgCollider.size = new Vector3(rightWidth, _activeScreenHeight, 1);

			AddSpriteRenderer(rightGameObject, 0, new Vector4(halfScreenW - rightWidth/2f, 0, rightWidth, _activeScreenHeight));

			#endregion

			#region Left

			GameObject leftGameObject = new GameObject("leftCollider");
			leftGameObject.transform.parent = _collidersHolder.transform;
			leftGameObject.transform.localPosition = Vector3.zero;
			leftGameObject.transform.localScale = Vector3.one;

			_leftBgCollider = leftGameObject.AddComponent<BoxCollider>();
			_leftBgCollider.enabled = true;
			// With the same numbers the center is -960+300=-660 and the width is 600, spanning
			// -960..-360.
			_leftBgCollider.center = new Vector3(-halfScreenW + hudXPos/2f, 0, 0);
			_leftBgCollider.size = new Vector3(hudXPos, _activeScreenHeight, 1);

			AddSpriteRenderer(leftGameObject, 1, new Vector4(-halfScreenW + hudXPos/2f, 0, hudXPos, _activeScreenHeight));

			#endregion
			
			#region Top

			// With the same numbers topHeight is 880 and the center y is 540-440=100, spanning
			// -340..540.
			int topHeight = Mathf.RoundToInt(_activeScreenHeight) - hudHeight;

			GameObject topGameObject = new GameObject("top");
			topGameObject.transform.parent = _collidersHolder.transform;
			topGameObject.transform.localPosition = Vector3.zero;
			topGameObject.transform.localScale = Vector3.one;

			_topBGCollider = topGameObject.AddComponent<BoxCollider>();
			_topBGCollider.enabled = true;
			_topBGCollider.center = new Vector3(0, halfScreenH - topHeight/2f, 0);
			_topBGCollider.size = new Vector3(_activeScreenWidth, topHeight, 1);

			AddSpriteRenderer(topGameObject, 2, new Vector4(0, halfScreenH - topHeight/2f, _activeScreenWidth, topHeight));
			
			#endregion

			#region HUD

			// If the HUD shifts to the bottom then this needs changed.
			int adjustedHUDX = halfScreenW - hudXPos - hudWidth/2;

			// adjustedHUDX is 960-600-360=0, so the HUD collider is centered at (0,-440) and spans
			// -540..-340. This fills the gap below the top collider and between the side
			// colliders. It hangs off _bgGameObject rather than the colliders holder, so its z can
			// follow HudZPos on its own.
			GameObject hudGO = new GameObject("HUDObject");
			hudGO.transform.parent = _bgGameObject.transform;
			hudGO.transform.localPosition = Vector3.zero;
			hudGO.transform.localScale = Vector3.one;
			_hudCollider = hudGO.AddComponent<BoxCollider>();
			_hudCollider.enabled = true;
			_hudCollider.center = new Vector3(-adjustedHUDX,-halfScreenH + hudHeight/2f, 0);
			_hudCollider.size = new Vector3(hudWidth, hudHeight, 1);
			AddSpriteRenderer(hudGO, 3, new Vector4(-adjustedHUDX,-halfScreenH + hudHeight/2f, hudWidth, hudHeight));
			StateManagerUtils.ResetTransform(hudGO, new Vector3(0,0,HudZPos+10));

			#endregion
			// The background component receives this stack as its Stack.
			UIStateManagerBackground bgVisual = _bgGameObject.AddComponent<UIStateManagerBackground>();
			bgVisual.Stack = this;
		}

		public void DestroyBackgroundBlocker()
		{
			// References are cleared only when there is a blocker to destroy.
			if(_bgGameObject != null)
			{
				StateManagerUtils.GameObjectDestroy(_bgGameObject);
				_bgGameObject = null;
				_collidersHolder = null;
				_rightBgCollider = null;
				_leftBgCollider = null;
				_topBGCollider = null;
				_hudCollider = null;
			}
		}

		/// <summary>
		/// Needs a built blocker, because _collidersHolder and _hudCollider are used without null
		/// checks. Reshapes the colliders for the current mode, then switches them on.
		/// </summary>
		public void SetBackgroundBlockerPosition(float zPos)
		{
			CurrZPos = zPos;
			_collidersHolder.transform.localPosition = new Vector3(0,0,CurrZPos+BGClickOffset);
			_hudCollider.transform.localPosition = new Vector3(0, 0,(_inUse? HudZPos : CurrZPos) + BGClickOffset);
			if(FullscreenBlocker)
			{
				SetFullScreenBlockers(_activeScreenWidth, _activeScreenHeight);
			}
			else
			{
				SetHudScreenBlocker(_hudXPos, _hudWidth, _hudHeight, _activeScreenWidth, _activeScreenHeight);
			}

			_collidersHolder.SetActive(true);
			_hudCollider.enabled = true;
		}

		public void UpdateBackgroundBlockerPositionAfterHide()
		{
			bool hasAnyColliders = false;
			// Stack<T> enumerates from the top down, so the panel nearest the top that has a bg
			// collider sets the position. If no panel has one, the blockers are switched off.
			foreach(UIController ui in Stack)
			{
				if(ui.HasBgCollider)
				{
					hasAnyColliders = true;
					SetBackgroundBlockerPosition(ui.transform.localPosition.z);
					break;
				}
			}

			_collidersHolder.SetActive(hasAnyColliders);
			_hudCollider.enabled = hasAnyColliders;
		}

		public float GetTopStackZ()
		{
			float Z = 0f;
			if(Stack.Count > 0 && Stack.Peek() != null)
			{
				Z = Stack.Peek().transform.localPosition.z;
			}else
			{
				Z = StartZPos;
			}

			// Example with StartZPos 1000, EndZPos 0 and MaxZPerUI 50: an empty stack gives 1000,
			// and a top panel at z 20 is raised to 50.
			Z = Mathf.Clamp(Z, EndZPos + MaxZPerUI, StartZPos);
			return Z;
		}

		public bool IsNotificationOnTop()
		{
			// Checked first because Peek throws on an empty stack.
			if(Stack.Count == 0)
			{
				return false;
			}
			return StateManagerUtils.IsNotification(Stack.Peek().TypeOfUI);
		}

		public bool AreAnyBgColliderPanelsOnStack()
		{
			foreach(UIController controller in Stack)
			{
				// Notifications are skipped even when they have a bg collider.
				if(!StateManagerUtils.IsNotification(controller.TypeOfUI))
				{
					if(controller.HasBgCollider)
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool AreAnyExclusivePanelsOrDialogsOnStack()
		{
			foreach(UIController controller in Stack)
			{
				if(controller.TypeOfUI == UITypes.EXCLUSIVE_PANEL || controller.TypeOfUI == UITypes.DIALOG)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes every entry equal to controller and keeps the rest in order. ToArray lists the
		/// stack top first, so walking from the last index pushes the bottom entry first. Example:
		/// with A on top, then B, then C, removing B gives arr [A,B,C], which pushes C then A. The
		/// old Stack instance is cleared and replaced, so code holding the previous reference sees
		/// it empty.
		/// </summary>
		public void PopInner(UIController controller)
		{
			if(Stack.Count == 0)
				return;
			UIController[] arr = Stack.ToArray();
			Stack<UIController> newStack = new Stack<UIController>(Stack.Count);
			for(int i = arr.Length-1; i >= 0; i--)
			{
				if(!arr[i].Equals(controller))
				{
					newStack.Push(arr[i]);
				}
			}
			Stack.Clear();
			Stack = newStack;
		}

		public void SetHudBlockerInUse(bool inUse)
		{
			// Stored even before a blocker exists; SetupBackgroundBlocker applies it when
			// building.
			_inUse = inUse;
			if(_hudCollider != null)
			{
				_hudCollider.transform.localPosition = new Vector3(0, 0, (_inUse? HudZPos : CurrZPos) + BGClickOffset);
			}
		}

		/// <summary>
		/// Calling with all arguments zero reuses the cached sizes. Any nonzero argument overwrites
		/// all five cached values, so the omitted ones become zero. The blocker is rebuilt if any
		/// collider is missing.
		/// </summary>
		public void SetHudScreenBlocker(int hudXPos = 0, int hudWidth = 0, int hudHeight = 0, float activeScreenWidth = 0, float activeScreenHeight = 0)
		{
			FullscreenBlocker = false;
			if(hudXPos != 0 || hudWidth != 0 || hudHeight != 0 || !Mathf.Approximately(activeScreenWidth, 0) || !Mathf.Approximately(activeScreenHeight, 0))
			{
				_hudXPos = hudXPos;
				_hudWidth = hudWidth;
				_hudHeight = hudHeight;
				_activeScreenWidth = activeScreenWidth;
				_activeScreenHeight = activeScreenHeight;
			}
			int halfScreenW = Mathf.RoundToInt(_activeScreenWidth/2);
			int halfScreenH = Mathf.RoundToInt(_activeScreenHeight/2);

			if(_rightBgCollider == null || _leftBgCollider == null || _topBGCollider == null || _hudCollider == null)
			{
				SetupBackgroundBlocker(_hudXPos, _hudWidth, _hudHeight, _activeScreenWidth, _activeScreenHeight, _inUse);
			}
			else
			{
				int rightWidth = Mathf.RoundToInt(_activeScreenWidth) - _hudXPos - _hudWidth;

				_rightBgCollider.center = new Vector3(halfScreenW - rightWidth/2f, 0, 0);
				_rightBgCollider.size = new Vector3(rightWidth, _activeScreenHeight, 1);
				
				UpdateSpriteRendererTransform(0, new Vector4(halfScreenW - rightWidth/2f, 0, rightWidth, _activeScreenHeight));

				// Recovers the left width from the right width: 1920-600-720=600, which equals
				// hudXPos. The center is 300-960=-660, matching SetupBackgroundBlocker.
				int leftWidth = Mathf.RoundToInt(_activeScreenWidth) - rightWidth - _hudWidth;

				_leftBgCollider.center = new Vector3(leftWidth/2f - halfScreenW, 0, 0);
				_leftBgCollider.size = new Vector3(leftWidth, _activeScreenHeight, 1);
				
				UpdateSpriteRendererTransform(1, new Vector4(leftWidth/2f - halfScreenW, 0, leftWidth, _activeScreenHeight));
				
				int topHeight = Mathf.RoundToInt(_activeScreenHeight) - _hudHeight;

				_topBGCollider.center = new Vector3(0, halfScreenH - topHeight/2f, 0);
				_topBGCollider.size = new Vector3(_activeScreenWidth, topHeight, 1);
				
				UpdateSpriteRendererTransform(2, new Vector4(0, halfScreenH - topHeight/2f, _activeScreenWidth, topHeight));

				// If the HUD shifts to the bottom then this needs changed.
				int adjustedHUDX = halfScreenW - _hudXPos - _hudWidth/2;

				_hudCollider.center = new Vector3(-adjustedHUDX,-halfScreenH + _hudHeight/2f, 0);
				_hudCollider.size = new Vector3(_hudWidth, _hudHeight, 1);
				
				UpdateSpriteRendererTransform(3, new Vector4(-adjustedHUDX,-halfScreenH + _hudHeight/2f, _hudWidth, _hudHeight));
			}

			// Turns all four colliders back on after a possible full-screen phase.
			EnableOnlyLeftCollider(false);
		}

		/// <summary>
		/// The size is updated only when either argument is nonzero, and the colliders must already
		/// exist. The left collider is centered and stretched over the whole screen, e.g. 1920x1080
		/// spanning -960..960 by -540..540. The other three colliders are disabled.
		/// </summary>
		public void SetFullScreenBlockers(float activeScreenWidth = 0, float activeScreenHeight = 0)
		{
			if(!Mathf.Approximately(activeScreenWidth, 0) || !Mathf.Approximately(activeScreenHeight, 0))
			{
				_activeScreenWidth = activeScreenWidth;
				_activeScreenHeight = activeScreenHeight;
			}
			FullscreenBlocker = true;

			EnableOnlyLeftCollider(true);

			_leftBgCollider.center = Vector3.zero;
			_leftBgCollider.size = new Vector3(_activeScreenWidth, _activeScreenHeight, 1);
			UpdateSpriteRendererTransform(1, new Vector4(0,0, _activeScreenWidth, _activeScreenHeight));
		}

		private void EnableOnlyLeftCollider(bool enabled)
		{
			// The left collider stays enabled in both modes; only the other three are toggled.
			if(enabled)
			{
				_leftOnlyMode = true;
                _leftBgCollider.enabled = true;
				_hudCollider.enabled = false;
				_rightBgCollider.enabled = false;
				_topBGCollider.enabled = false;
			}
			else
			{
				_leftOnlyMode = false;
                _leftBgCollider.enabled = true;
				_hudCollider.enabled = true;
				_rightBgCollider.enabled = true;
				_topBGCollider.enabled = true;
			}
		}

		public void EnableColliders(bool enable)
		{
			// The null checks let this run before setup or after DestroyBackgroundBlocker, when it
			// does nothing.
			if(_collidersHolder != null)
			{
				_collidersHolder.SetActive(enable);
			}

			if(_hudCollider != null)
			{
				_hudCollider.enabled = enable;
			}
		}
	}

}
