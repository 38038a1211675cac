/*
 * Names easing curves; Quadratic through Quintic rise in polynomial degree.
 */
using UnityEngine;

public enum EasingType
{
    Step = 0,
    Linear,
    Sine,
    Quadratic,
    Cubic,
    Quartic,
    Quintic,
}
