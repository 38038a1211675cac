/*
 * One loot slot that shows either its available or its unavailable object, never both.
 */
using UnityEngine;

public class LootSlotWidget : MonoBehaviour 
{
    [SerializeField]
    private GameObject _available;
    [SerializeField]
    private GameObject _unavailable;

    public bool Available
    {
        set
        {
            _available.SetActive(value);
            _unavailable.SetActive(!value);
        }
    }
}
