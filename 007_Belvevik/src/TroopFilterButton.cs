/*
 * Holds a list of filter strings set on the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopFilterButton : MonoBehaviour {
   public List<string> Filters;
}
