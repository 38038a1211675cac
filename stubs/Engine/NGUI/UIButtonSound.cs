// Stand-in for NGUI's UIButtonSound (not the real library): its clicks play no sound; only its enabled state is used.
using UnityEngine;

public class UIButtonSound : MonoBehaviour
{
}
