using UnityEngine;

/// <summary>
/// Tutorial state handler whose value is the current value of its number input, so that the
/// tutorial can wait for the player to enter an amount.
/// </summary>
public class TutorialStateHandlerNumberInput : BaseTutorialStateHandler
{
    [SerializeField]
    private NumberInput _numberInput;

    protected override void Update()
    {
        Value = _numberInput.CurrentValue;
        base.Update();
    }
}
