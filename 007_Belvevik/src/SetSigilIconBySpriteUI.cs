/*
 * When its draggable panel snaps to a child, copies that child sprite's outer UV rect into one
 * vector property of TargetMaterial as (xMin, yMin, xMax, yMax), which lets a shader sample the
 * chosen atlas icon.
 */
using UnityEngine;
using Belvevik.Lumberjack;

[AddComponentMenu("Digit/NGUI/Draggable Panel/SetAtlasRect FromSprite")]
[RequireComponent(typeof(UIDraggablePanel))]
public class SetSigilIconBySpriteUI : MonoBehaviour
{
    public Material TargetMaterial;
    private UISprite _sprite;
    /// <summary>
    /// The property name can be changed in the inspector so that one class can drive different icon
    /// slots.
    /// </summary>
    public string UVSrcRect = "_Icon2MinMaxUVs";
    private Vector4 _vec = new Vector4();
    
    private void Awake()
    {
        GetComponent<UIDraggablePanel>().onSnapFinished += OnSnapFinished;
    }



    public void OnSnapFinished(int index)
    {
        // Only indices from 0 to childCount-1 are accepted; anything else is logged and ignored.
        if (transform.childCount <= index || index < 0)
        {
            Logger.LogUi(LogLevel.WARN,"SetSigilIconBySpriteUI::OnSnapFinished( index is "+index+" but doesn't work for "+transform.name+" with child count of "+transform.childCount);
            return;
        }
            
        _sprite = transform.GetChild(index).GetComponent<UISprite>();
        if (_sprite == null)
        {
            Logger.LogUi(LogLevel.WARN, "SetSigilIconBySpriteUI - UISprite component not found on: " + transform.GetChild(index).name);
            return;
        }
        
        // Width and height become max corners; for example, xMin 0.25, yMin 0.5, width 0.125 and
        // height 0.25 give (0.25, 0.5, 0.375, 0.75).
        _vec.Set(
                _sprite.outerUV.xMin,
                _sprite.outerUV.yMin,
                _sprite.outerUV.xMin + _sprite.outerUV.width,
                _sprite.outerUV.yMin + _sprite.outerUV.height
            ); 

        TargetMaterial.SetVector(UVSrcRect, _vec);


    }






}
