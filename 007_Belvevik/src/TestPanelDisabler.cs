/*
 * At Start, keeps this object active only when the game config's ShowDevTools flag is set.
 */
using Belvevik.Kotr.Services;
using ClientConfig = Belvevik.Kotr.Services.ClientConfig;
using UnityEngine;

public class TestPanelDisabler : MonoBehaviour
{
	private void Start()
	{
		ClientConfig.GameConfig gameConfig = ClientSingleton.Instance.GameConfig;
		base.gameObject.SetActive(gameConfig.ShowDevTools);
	}
}
