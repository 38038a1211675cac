/*
 * Like the icon setter, but on each panel snap it writes the snapped child sprite's outer UV rect,
 * as (xMin, yMin, xMax, yMax), into one named property on every material in a list, so they all
 * share one background mask.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIDraggablePanel))]
public class SetSigilMaterialMaskByUI : MonoBehaviour
{
    private UISprite _sprite;
    public List<Material> TargetMaterials = new List<Material>();
    public string BGUVSrcRect = "_BGSrc2MinMaxUVs";
    private Vector4 _vec = new Vector4();
    
    private void Awake() {
        GetComponent<UIDraggablePanel>().onSnapFinished += OnSnapFinished;
    }

    public void OnSnapFinished(int index) {
        // Only indices below the child count are handled; larger ones are skipped without a log.
        if (index < transform.childCount) {
            _sprite = transform.GetChild(index).GetComponent<UISprite>();
            if (_sprite == null)
            {
                Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, "SetSigilMaterialMaskByUI - UPSprite component not found on: " + transform.GetChild(index).name);
                return;
            }

            _vec.Set(
                _sprite.outerUV.xMin,
                _sprite.outerUV.yMin,
                _sprite.outerUV.xMin + _sprite.outerUV.width,
                _sprite.outerUV.yMin + _sprite.outerUV.height
            );

            // Every listed material receives the same rect.
            foreach(Material m in TargetMaterials)
                m.SetVector(BGUVSrcRect, _vec);
        }
    }
   
}
