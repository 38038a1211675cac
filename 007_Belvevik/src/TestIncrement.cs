/*
 * Starting at once, every 0.2 seconds shows the localized amount in the label and then increments
 * it.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class TestIncrement : MonoBehaviour
{
    public UILabel label;
    public long amount;

	private void Start ()
	{
	    InvokeRepeating("Increment", 0.0f, 0.2f);
	}

    private void Increment()
    {
        label.text = L10NUtils.LocalizeNumber(amount);
        amount++;
    }
}
