/*
 * Shows rotating localized hints while a loading spinner is visible. Start shuffles the hint keys
 * once. Update checks each frame for an active SpinnerGroup object, and ChangeText then shows the
 * label and cycles through the keys indefinitely.
 */
using System.Collections.Generic;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class LoginGameHints : MonoBehaviour
{
    public UILabel _label;
    public UISprite _bg;
    public List<string> _locaKeys;
    public float _timeBetweenHints = 7.0f;

    public static void Shuffle<T>(List<T> list)
    {
        // Fisher–Yates shuffle seeded from the clock: each position n, from the end downward,
        // swaps with a random index in 0..n.
        System.Random rng = new System.Random(unchecked((int) System.DateTime.Now.Ticks));
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        Shuffle(_locaKeys);
    }

    // Update is called once per frame
    void Update()
    {
        GameObject spinnerGrp = GameObject.Find("SpinnerGroup");
        if (spinnerGrp != null && spinnerGrp.activeInHierarchy)
        {
            // The coroutine activates the label immediately, so this check starts it only once per
            // activation.
            if (!_label.gameObject.activeSelf)
            {
                StartCoroutine(ChangeText());
            }
        }
    }

    System.Collections.IEnumerator ChangeText()
    {
        _label.gameObject.SetActive(true);
        _bg.gameObject.SetActive(true);
        int index = 0;
        while (true)
        {
            _label.text = L10NUtils.Localize(_locaKeys[index]);
            yield return new WaitForSeconds(_timeBetweenHints);
            // Wraps around, so with three keys the order is 0, 1, 2, 0. The list must hold at
            // least one key.
            index = (index + 1) % _locaKeys.Count;
        }
    }
}
