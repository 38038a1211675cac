/*
 * Hides its GameObject while the current localization language equals disableLanguage, checking at
 * Start and on each OnLocalize call.
 */
using UnityEngine;

public class DisableEnableLoca : MonoBehaviour {

    public string disableLanguage;

    void OnLocalize( Localization loc)
    {
        Validate(loc);
    }

    void Validate(Localization loc)
    {
        gameObject.SetActive( loc.GetCurrentLanguage() != disableLanguage );
    }

    void Start()
    {
        if (Localization.instance != null)
        {
            Validate(Localization.instance);
        }
    }
}
