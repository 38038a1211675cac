using UnityEngine;
using System;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.API;

namespace Belvevik.StateManager.Utils
{
	/// <summary>
	/// Shared helpers for UI objects. Exceptions from the app's loader or from Unity are logged
	/// through the context instead of being passed to the caller.
	/// </summary>
	public static class StateManagerUtils
	{
        public static float HudBackZPos { get { return 600f; } } // Put as far back as possible so real GO positions are not constrained. HUD pos is fixed - only used to adjust sort order
        public static float DialogZPos { get { return 100f; } }  // Put close to front-most pos - only 1 dialog might be onscreen at a time
        public static float BackMostZPos { get { return 500f; } } // Used to help target popups behind dialogs
        public static float FrontMostZPos { get { return 200f; } } // Used to help target popups in front of panels / popups
        public static float MinZPerUI { get { return 10f; } } // Closest in Z, each individual UI can position objects, e.g. min 3D object would be 10f
        public static float MaxZPerUI { get { return 100f; } } // Furthest back in Z, each individual UI can position objects, e.g. max 3D object would be 90f
        public static float MaxShowHideTimeout { get { return 0.35f; } } // Used to fail safe for ShowUI/HideUI animations

        /// <summary>
        /// Always zero. Vector2 is a struct, so each call returns a fresh copy that callers can
        /// change freely.
        /// </summary>
        public static Vector2 HudOffset
        {
            get
            {
                Vector2 offset;
                offset.x = 0f;
                offset.y = 0f;
                return offset;
            }
        }

        /// <summary>
        /// Sets local position, scale and rotation relative to the parent, so a reused object drops
        /// any earlier scale or rotation.
        /// </summary>
        public static void ResetTransform(GameObject go, Vector3 initialPosition)
		{
			go.transform.localPosition = initialPosition;
            go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
		}

        public static void ResetTransform(GameObject go)
        {
            ResetTransform(go, Vector3.zero);
        }

        /// <summary>
        /// MoveOffscreen leaves the object active and only moves it. Any other mode toggles its
        /// active state, and the success flag from SetActive is dropped here. Left out, active is
        /// false: the object goes into its cached (hidden) state.
        /// </summary>
        public static void SetGOCacheState(GameObject go, CacheMode mode, bool active = false)
        {
            if (mode == CacheMode.MoveOffscreen)
            {
                GameObjectMoveOnscreen(go, active);
            }
            else
            {
                GameObjectSetActive(go, active);
            }
        }

        /// <summary>
        /// Returns null when the loader throws, when Instantiate throws, or when the loaded asset
        /// cannot be cast to GameObject. Each of these cases is logged as an error.
        /// </summary>
        public static GameObject GameObjectInstantiate(string resourceId)
        {
            GameObject newObj = null;

            try
            {
				UnityEngine.Object gameObject = UIStateManagerContext.Instance.AssetLoader(resourceId);
                newObj = (GameObject) GameObject.Instantiate(gameObject);
            }
            catch (Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, String.Format("GameObjectInstantiate(): Exception from app during GameObject.Instantiate() ({0})", e.Message));
                return null;
            }

            return newObj;
        }

        /// <summary>
        /// Showing always puts the object at the local origin. Any earlier local position is lost,
        /// so UIs cached this way must be laid out relative to their parent.
        /// </summary>
        public static void GameObjectMoveOnscreen(GameObject obj, bool onscreen)
        {
            try
            {
                if (onscreen)
                {
                    obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(-4000f, 4000f, 0f);
                }
            }
            catch (Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, String.Format("GameObjectSetActive(): Exception from app during GameObject.SetActive() ({0})", e.Message));
            }
        }

        /// <summary>
        /// Returns false only when SetActive throws.
        /// </summary>
        public static bool GameObjectSetActive(GameObject obj, bool active)
        {
            try
            {
                obj.SetActive(active);
            }
            catch (Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, String.Format("GameObjectSetActive(): Exception from app during GameObject.SetActive() ({0})", e.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unity destroys the object at the end of the frame, so true means the destroy is
        /// scheduled, not finished.
        /// </summary>
        public static bool GameObjectDestroy(GameObject obj)
        {
            try
            {
                GameObject.Destroy(obj);
            }
            catch (Exception e)
            {
                UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, String.Format("GameObjectDestroy(): Exception from app during GameObject.Destroy() ({0})", e.Message));
                return false;
            }
        
            return true;
        }

        // Keep in one place logic regarding notifications.
        // If adding a new type, add it here.
        public static bool IsNotification(UITypes type)
        {
            return (type == UITypes.POPUP);
        }

    }
}
