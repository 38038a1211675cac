using UnityEngine;using Belvevik.Kotr.Services;
public class DisableGameObjectBasedOnState : MonoBehaviour
{
    [SerializeField] private bool _disableInDebug
    ;

    private void Awake()
    {
        // Outside debug builds the object is always hidden, whatever the flag says.
        if (ClientSingleton.Instance.GameConfig.IsDebug)
        {
            gameObject.SetActive(!_disableInDebug);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
