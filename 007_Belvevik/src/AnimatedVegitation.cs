using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class: Animated Vegetation
/// 
/// This class combines the multi meshfilter children into a single meshfilter
/// &&
/// Handles the animation of the multi-mesh vegetation background.
/// </summary>
public class AnimatedVegitation : MonoBehaviour
{     
	private MeshFilter _meshFilter;
	private MeshRenderer _meshRenderer;
	private Vector3[] vectorData;
	public Transform _holder;
	private Vector3[] _vertices;
	private Vector2[] _uv2;
	private List<MeshFilter> _meshList = new List<MeshFilter>();

	void Start()
	{
		// Collected before this object gets its own MeshFilter, so only existing filters are
		// combined. At least one is needed, or the material lookup below throws.
		_meshList.AddRange(GetComponentsInChildren<MeshFilter>());
		_meshFilter = gameObject.AddComponent<MeshFilter>();
		_meshRenderer = gameObject.AddComponent<MeshRenderer>();
		
		_meshRenderer.material = _meshList[0].renderer.material;
		
		CombineInstance[] combineInstances = new CombineInstance[_meshList.Count];
		
		for (int i = 0; i < _meshList.Count; i++)
		{
			//calculate the uvs
			Vector2[] vector2s = _meshList[i].mesh.uv2;
			for (int j = 0; j < vector2s.Length; j++)
			{
				// Stores the child index times two as a sway phase for every vertex of that child,
				// e.g. child 3 gets 6 radians.
				vector2s[j].y = i * 2;
			}
			_meshList[i].mesh.uv2 = vector2s;

			//setup the combine instance
			combineInstances[i].mesh = _meshList[i].mesh;
			combineInstances[i].transform = _meshList[i].transform.localToWorldMatrix;

			//disable the game objects
			_meshList[i].gameObject.SetActive(false);
		}
		
		//give my mesh filter a new mesh
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		//combine the new mesh
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combineInstances);
		//set my parent
		transform.parent = _holder;

		//build a vector array of new position based on the combined mesh
		vectorData = new Vector3[transform.GetComponent<MeshFilter>().mesh.vertices.Length];
		// These are the rest positions. Update offsets from them each frame, so the sway does not
		// accumulate.
		for (int i = 0; i < vectorData.Length; i++)
		{
			vectorData[i] = transform.GetComponent<MeshFilter>().mesh.vertices[i];
		}
		
		Mesh theMesh = _meshFilter.mesh;
		// These arrays are cached and reused every frame. Update writes into _vertices and pushes
		// it back to the mesh.
		_vertices = theMesh.vertices;
		_uv2 = theMesh.uv2;
	}
	
	void Update()
	{
		Mesh theMesh = _meshFilter.mesh;
		//calculate the animated position
		for (int i = 0; i < _vertices.Length; i++)
		{
			// Example: with uv2.x of 1 a vertex moves at most 0.0092 units in x. With uv2.x of 0
			// it stays still.
			_vertices[i].x = vectorData[i].x + Mathf.Sin(Time.time + _uv2[i].y) * 0.0092f * _uv2[i].x;
		}
		
		theMesh.vertices = _vertices;
	}
}
