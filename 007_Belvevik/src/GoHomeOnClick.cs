/*
 * Pans the world map home when this object is clicked, finding the WorldMapManager through the
 * "MapManager" tag.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

public class GoHomeOnClick : MonoBehaviour
{
	private WorldMapManager _worldManager;

	protected void Awake()
	{
		// Removing before adding keeps exactly one GoHome handler on the shared listener.
		UIEventListener.Get(gameObject).onClick -= GoHome;
		UIEventListener.Get(gameObject).onClick += GoHome;
	}

	private void Start()
	{
		GameObject mapManagerGO = GameObject.FindGameObjectWithTag("MapManager");

		if (mapManagerGO != null)
		{
			_worldManager = mapManagerGO.GetComponent<WorldMapManager>();
		}
		else
			_worldManager = null;
	}

	private void GoHome(GameObject button)
	{
		// Repeats the lookup at click time so a manager that appears after Start is still found;
		// if none is found, the earlier reference is kept and the click does nothing while it is
		// null.
		GameObject mapManagerGO = GameObject.FindGameObjectWithTag("MapManager");

		if (mapManagerGO != null)
		{
			_worldManager = mapManagerGO.GetComponent<WorldMapManager>();
		}

		if (_worldManager != null)
			_worldManager.PanHome();
	}
}
