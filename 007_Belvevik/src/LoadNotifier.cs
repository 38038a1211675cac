/*
 * Forwards Unity's level-loaded callback, with the level index, to the client singleton.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

public class LoadNotifier : MonoBehaviour 
{
    private void OnLevelWasLoaded(int level)
    {
        ClientSingleton.Instance.LevelWasLoaded(level);
    }
}
