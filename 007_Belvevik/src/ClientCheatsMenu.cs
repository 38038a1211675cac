/*
 * Keeps a debug toggle and the PlayerPrefs key behind it in step. Other code reads the key through
 * the static ShouldSkipLoginPopups.
 */
using UnityEngine;

public class ClientCheatsMenu : MonoBehaviour
{
    [SerializeField]
    private UIToggle _skipLoginPopups;

    public static readonly string LOGIN_POPUPS_KEY = "editor.skiploginpopups";

    private void Awake()
    {
        _skipLoginPopups.onStateChange += OnSkipLoginPopupsChange;
        SetUIFromPlayerPrefs();
    }

    private void Update()
    {
        // Reading the prefs every frame keeps the toggle correct if something else changes the
        // key.
        SetUIFromPlayerPrefs();
    }

    private void SetUIFromPlayerPrefs()
    {
        _skipLoginPopups.isChecked = ShouldSkipLoginPopups();
    }

    private void OnSkipLoginPopupsChange(bool state)
    {
        PlayerPrefs.SetInt(LOGIN_POPUPS_KEY, state ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool ShouldSkipLoginPopups()
    {
        // A missing key, or any stored value other than 1, counts as false.
        return PlayerPrefs.HasKey(LOGIN_POPUPS_KEY) && PlayerPrefs.GetInt(LOGIN_POPUPS_KEY) == 1;
    }
}
