// Stand-in for NGUI's UIForwardEvents (not the real library): sends the chosen messages it gets on to its target.
using UnityEngine;

/// <summary>
/// Each handler passes its message and argument on to target by SendMessage, but only when that
/// message's flag is true and target is set.
/// </summary>
public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onHover = false;
	public bool onPress = false;
	public bool onClick = false;
	public bool onDoubleClick = false;
	public bool onSelect = false;
	public bool onDrag = false;
	public bool onDrop = false;
	public bool onSubmit = false;
	public bool onInput = false;
	public bool onScroll = false;

	void Forward(bool wanted, string message, object arg)
	{
		if (!wanted || target == null) return;
		if (arg == null) target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	void OnHover(bool isOver) { Forward(onHover, "OnHover", isOver); }
	void OnPress(bool pressed) { Forward(onPress, "OnPress", pressed); }
	void OnClick() { Forward(onClick, "OnClick", null); }
	void OnDoubleClick() { Forward(onDoubleClick, "OnDoubleClick", null); }
	void OnSelect(bool selected) { Forward(onSelect, "OnSelect", selected); }
	void OnDrag(Vector2 delta) { Forward(onDrag, "OnDrag", delta); }
	void OnDrop(GameObject go) { Forward(onDrop, "OnDrop", go); }
	void OnSubmit() { Forward(onSubmit, "OnSubmit", null); }
	void OnInput(string text) { Forward(onInput, "OnInput", text); }
	void OnScroll(float delta) { Forward(onScroll, "OnScroll", delta); }
}
