// Stand-in for NGUI's SpringPosition (not the real library): moves its object toward a target position by a spring over the frames, then fires callWhenFinished.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	/// <summary>The object that gets callWhenFinished when the target is reached.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	void Update()
	{
		Transform t = transform;
		Vector3 pos = NGUIMath.SpringLerp(t.localPosition, target, strength, Time.deltaTime);
		if ((pos - target).sqrMagnitude < 0.01f)
		{
			pos = target;
			enabled = false;
			t.localPosition = pos;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			return;
		}
		t.localPosition = pos;
	}

	/// <summary>The object's spring (added when it has none), set to move it to pos.</summary>
	static public SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		if (!sp.enabled) sp.enabled = true;
		return sp;
	}
}
