/*
 * Each frame, projects WorldTransform through SceneCamera to screen pixels, scales x and y by the
 * input scale, and places this label there at depth -1.
 */
using UnityEngine;

public class ProvinceLabel : MonoBehaviour
{
    public UILabel HeaderLabel;

    public UILabel SubtitleLabel;

    public Transform WorldTransform;

    public Camera SceneCamera;

    private void Update()
    {
        Vector3 screenPosition = SceneCamera.WorldToScreenPoint(WorldTransform.position);

        this.transform.localPosition = new Vector3(screenPosition.x * Belvevik.Shared.Utility.Utilities.GetInputScale(), screenPosition.y * Belvevik.Shared.Utility.Utilities.GetInputScale(), -1.0f);
    }
}
