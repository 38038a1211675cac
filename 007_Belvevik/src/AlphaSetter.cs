using UnityEngine;

/// <summary>
/// Class: Alpha Setter
/// 
/// This class allows the _Color or _Alpha channel on any material, shader to be setup.
/// Color material.color.a
/// Alpha material.SetFloat("_Alpha", alpha)
/// </summary>
public class AlphaSetter : MonoBehaviour
{
    public float alpha;
    
    #region Updates

    [ExecuteInEditMode]
    void Update()
    {
        // _Color takes precedence. _Alpha is set only when the shader lacks _Color, and with
        // neither property nothing changes.
        if (renderer.material.HasProperty("_Color"))
        {
            Color colour = renderer.material.color;
            colour.a = alpha;
            renderer.material.color = colour;
        }
        else if (renderer.material.HasProperty("_Alpha"))
        {
            renderer.material.SetFloat("_Alpha", alpha);
        }
    }

    #endregion
}
