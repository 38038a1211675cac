using UnityEngine;

public class RotateAxis : MonoBehaviour {

	/// <summary>
	/// Degrees per second around each axis, so the default gives 50 degrees per second around z.
	/// </summary>
	public Vector3 _axis = new Vector3(0, 0, 50);
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(_axis.x * Time.deltaTime, _axis.y * Time.deltaTime, _axis.z * Time.deltaTime);

	}
}
