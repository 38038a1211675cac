/*
 * Holds inspector references to a forge camera, an item holder and an item, with no logic.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;

public class RefCreateItemHolder : MonoBehaviour
{
    public Forge_Camera camera;
    public Forge_Item itemHolder;
    public GameObject item;


}
