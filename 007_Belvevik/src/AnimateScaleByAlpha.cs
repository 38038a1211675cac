using UnityEngine;

public class AnimateScaleByAlpha : MonoBehaviour 
{
    [SerializeField]
    private AnimationCurve _curve;

	private UIWidget _widget;

	// Use this for initialization
	void Start ()
    {
		_widget = GetComponent<UIWidget>();	
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Scale follows the widget's final alpha through the curve. For example, if alpha 0.5 maps
		// to 0.8, the uniform scale is 0.8. Needs a UIWidget on the same object.
		float scaleFactor = _curve.Evaluate(_widget.finalAlpha);
		this.transform.localScale = Vector3.one * scaleFactor;
	}
}
