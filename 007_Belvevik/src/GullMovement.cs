/*
 * Flies a gull rightward across its parent's space and respawns it at the left edge with a new
 * random height, speed and heading once it passes x 3800.
 */
using UnityEngine;

public class GullMovement : MonoBehaviour {
	
	public float _speed;
	public Vector3 _direction;
	
	// Use this for initialization
	void Start () 
	{
		RandomizeMovement();
	}
	
	void RandomizeMovement()
	{
		_speed = Random.Range(50f, 80f);
		// A heading of (5, -2) normalises to about (0.93, -0.37), which gives a mostly horizontal
		// glide that drifts downward.
		_direction = new Vector3(5, Random.Range(-3f, -1f), 0);
		_direction.Normalize();		
		
		transform.localPosition = new Vector3(-3800, Random.Range(500f, 1500f), 0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( transform.localPosition.x > 3800)
		{
			RandomizeMovement();
		}
		else
		{
			transform.localPosition += _direction*_speed*Time.deltaTime;
		}	
	}
}
