/*
 * Exposes one public Transform field, which Unity serializes, for other code to read.
 */
using UnityEngine;

public class TransformHolder : MonoBehaviour {

    public Transform Holder;
}
