// Stand-in for NGUI's UICamera (not the real library): the event statics (hovered, selected, last hit); no input is read.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>Whether more than one touch is taken at once.</summary>
	public bool allowMultiTouch = true;
	/// <summary>The layers whose objects get events.</summary>
	public LayerMask eventReceiverMask = -1;
	/// <summary>How far (pixels) a touch may move and still be a click.</summary>
	public float touchClickThreshold = 40f;
	/// <summary>How far (pixels) a touch moves before it counts as a drag.</summary>
	public float touchDragThreshold = 40f;

	/// <summary>The camera that handled the last event.</summary>
	static public Camera currentCamera = null;
	/// <summary>Where the last event's ray hit.</summary>
	static public RaycastHit lastHit;
	/// <summary>The screen position of the last touch or click.</summary>
	static public Vector2 lastTouchPosition = Vector2.zero;
	/// <summary>The object under the pointer.</summary>
	static public GameObject hoveredObject;

	static GameObject mSel = null;

	/// <summary>The object that has the selection; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	static public GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (mSel != null) mSel.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Whether the selected object is a text input.</summary>
	static public bool inputHasFocus
	{
		get { return mSel != null && mSel.activeInHierarchy && mSel.GetComponent<UIInput>() != null; }
	}

	/// <summary>Whether the pointer is over this object.</summary>
	static public bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}
}
