using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Assets;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services.Character;
using Belvevik.Kotr.Assets.UI;
using Belvevik.Kotr.UI;
using Belvevik.Kotr.Assets.Effects;
using Belvevik.Kotr.Services.Scenes;
using Belvevik.Kotr.UI.Controllers;

/// <summary>
/// Holds references to the forge camera, item holder and item so other code can reach them through
/// one component.
/// </summary>
public class RefCreateItemHolder : MonoBehaviour
{
    public Forge_Camera camera;
    public Forge_Item itemHolder;
    public GameObject item;


}
