/*
 * Shows up to as many result lines as it has labels, each with its own text and colour, and hides
 * the leftover labels.
 */
using UnityEngine;

public class BattleResultDetailWidget : MonoBehaviour
{
    [SerializeField]
    private UILabel[] _labelArr;

    public class TextData
    {
        public string textValue;
        public Color textColor;

        public TextData() { }

        public TextData(string localizedText, Color color)
        {
            this.textValue = localizedText;
            this.textColor = color;
        }
    }

    public void SetDetails(System.Collections.Generic.List<TextData> details)
    {
        // Labels past the number of details are hidden, counting down from the end. For example,
        // with 4 labels and 2 details, labels 3 and 2 are hidden and 0 and 1 are filled.
        int extraLabels = Mathf.Max(0, _labelArr.Length - details.Count);
        if (extraLabels > 0)
        {
            for (int i = 0, index = _labelArr.Length - 1; i < extraLabels; ++i)
            {
                _labelArr[index].gameObject.SetActive(false);
                --index;
            }
        }

        for (int i = 0; i < details.Count; ++i)
        {
            this._labelArr[i].text = details[i].textValue;
            this._labelArr[i].color = details[i].textColor;
            this._labelArr[i].gameObject.SetActive(true);
        }
    }
}
