/*
 * Fades the _TintColor alpha of every child particle renderer with camera zoom. Start records each
 * renderer's starting tint, and LateUpdate maps the orthographic size onto 0–1 and scales the
 * alpha from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleFader : MonoBehaviour
{
	[System.Serializable]
	public class Data
	{
		public ParticleSystemRenderer renderer;
		public Color startColor;
	}

	public float zoom;
	public List<Data> _particleSystems = new List<Data>();

	/// <summary>
	/// A linear remap with the result clamped to the output range; an empty input range maps to
	/// outFrom.
	/// </summary>
	private float LinearMap(float inVal, float inFrom, float inTo, float outFrom, float outTo)
	{
		float mapFactor = (inFrom == inTo) ? 0 : (inVal - inFrom) / (inTo - inFrom);
		float res = outFrom + (mapFactor * (outTo - outFrom));
		
		res = (outFrom < outTo) ? Mathf.Clamp(res, outFrom, outTo) : Mathf.Clamp(res, outTo, outFrom);

		return res;
	}

	// Use this for initialization
	void Start ()
	{
		ParticleSystemRenderer[] partSystems = GetComponentsInChildren<ParticleSystemRenderer>();
		foreach(ParticleSystemRenderer p in partSystems)
		{
			Data d = new Data();
			d.startColor = p.material.GetColor("_TintColor");
			d.renderer = p;
			_particleSystems.Add(d);
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// This is 0 at PanZoom.MaxZoom and 1 at orthographic size 1. Alpha stays 0 up to 0.5 and
		// reaches the stored alpha at 1; for example, 0.75 with a start alpha of 0.8 gives 0.4.
		float targetZoom = Mathf.InverseLerp(PanZoom.MaxZoom, 1f, PanZoom.SceneCamera.orthographicSize);
		zoom = targetZoom;

		foreach(Data d in _particleSystems)
		{
			Color col = d.startColor;
			col.a = LinearMap(zoom, 0.5f, 1f, 0f, col.a);
			d.renderer.material.SetColor("_TintColor", col);
		}
	}
}
