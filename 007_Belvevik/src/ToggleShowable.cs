/*
 * On click, toggles a target object on or off, creating it from a prefab resource when there is no
 * target yet.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;

[RequireComponent(typeof(Collider))]
public class ToggleShowable : MonoBehaviour
{
    public GameObject target;	// a reference to a prefab instance, that you can toggle on/off
    public GameObject PrefabResourceParent;
    public string PrefabResourceName = string.Empty;

    void OnClick()
    {
        // Unity treats a destroyed object as false here, so a destroyed target is recreated as
        // well.
        if (!target)
        {
            target = Utilities.InstantiatePrefab(PrefabResourceName);
            if (!target)
            {
                Logger.LogUi(LogLevel.ERROR, "ToggleShowable: cannot load prefab resource " + PrefabResourceName);
                return;
            }
            if (PrefabResourceParent)
            {
                // Setting transform.parent keeps the world transform, so the prefab's local scale
                // and position are saved and restored under the new parent.
                Vector3 scale = target.transform.localScale;
                Vector3 pos = target.transform.localPosition;
                target.transform.parent = PrefabResourceParent.transform;
                target.transform.localScale = scale;
                target.transform.localPosition = pos;
            }
            
        }
        // A target created on this click is toggled immediately, so a prefab instantiated active
        // becomes hidden on that first click.
        target.SetActive(!target.activeSelf);
    }

}
