// Stand-in for the FPS Graph add-on's FPSGraphC (not the real add-on): an on-screen frame-rate graph; nothing is drawn here.
using UnityEngine;

public class FPSGraphC : MonoBehaviour
{
}
