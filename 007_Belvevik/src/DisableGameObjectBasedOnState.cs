using UnityEngine;using Belvevik.Kotr.Services;
public class DisableGameObjectBasedOnState : MonoBehaviour
{
    [SerializeField] private bool _disableInDebug
    ;

    private void Awake()
    {
        // Outside debug builds the object is shown only when the flag hides it in debug ones.
        if (ClientSingleton.Instance.GameConfig.IsDebug)
        {
            gameObject.SetActive(!_disableInDebug);
        }
        else
        {
            gameObject.SetActive(_disableInDebug);
        }
    }
}
