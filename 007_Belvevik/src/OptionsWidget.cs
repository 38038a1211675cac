/*
 * Holds a preference key with three function-name and target slots.
 */
using UnityEngine;

public class OptionsWidget : MonoBehaviour
{
    public string PlayerPrefKey;
    public string[] FunctionToCall = new string[3];
    public object[] Target = new object[3];
}
