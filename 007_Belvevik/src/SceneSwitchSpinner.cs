/*
 * Shows a spinner while a scene change is in progress and hides it once the new scene has loaded.
 * It listens to App's pre-change and loaded delegates, and it loads the spinner prefab from
 * Resources the first time it is needed unless one was already assigned.
 */
using Belvevik.Kotr.Events;
using UnityEngine;

public class SceneSwitchSpinner : MonoBehaviour
{
    public GameObject SpinnerViz;
    /// <summary>
    /// 2.2 × 0.001 gives a uniform scale of 0.0022.
    /// </summary>
    private readonly float _spinnerScale = 2.2f * .001f; // 2.2 is a value created by the designer. The *.001 is because of prefab and scene hierarchies / scaling
    private readonly string _spinnerPrefabName = "SpinnerGroupScreen";

    void Start()
    {
        // Removing the handler before adding it keeps this instance to a single pre-change
        // subscription.
        App.OnPreSceneChangeDelegate -= OnPreLoadingScene;
        App.OnPreSceneChangeDelegate += OnPreLoadingScene;
        App.OnSceneLoadedDelegate += OnSceneLoaded;
    }

    public void OnPreLoadingScene(string sceneName)
    {
        LoadSpinnerPrefabIfNeeded();

        SpinnerViz.SetActive(true);
    }

    public void OnSceneLoaded(string sceneName)
    {
        SpinnerViz.SetActive(false);
    }

    private void LoadSpinnerPrefabIfNeeded()
    {
        if (SpinnerViz == null)
        {
            // Runs only when no spinner was assigned, so an assigned object is reused as it is.
            SpinnerViz = (GameObject)GameObject.Instantiate(Resources.Load(_spinnerPrefabName));
            SpinnerViz.transform.localScale = new Vector3(_spinnerScale, _spinnerScale, _spinnerScale);
            SpinnerViz.transform.localPosition = new Vector3(0, 0, 1.2f);
            // The spinner must survive the scene change itself, or OnSceneLoaded would have
            // nothing to hide.
            DontDestroyOnLoad(SpinnerViz);
        }
    }
}
