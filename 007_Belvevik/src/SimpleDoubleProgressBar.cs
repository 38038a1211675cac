/*
 * Sizes two NGUI sprites to show two fractions of _maxSize along one axis, and runs in edit mode
 * so inspector changes preview in the editor. Each setter clamps its value to 0..1. It then either
 * collapses and disables its sprite, or sets the width (height when vertical) to the rounded
 * fraction of _maxSize.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class SimpleDoubleProgressBar : MonoBehaviour
{
    [SerializeField]
    private bool _vertical = false;
    [SerializeField]
    private UISprite _progressSprite;
    [SerializeField]
    private UISprite _secondProgressSprite;
    [SerializeField]
    private float _progress = 0f;
    [SerializeField]
    private float _secondProgress = 0f;
    [SerializeField]
    private float _maxSize = 100f;

    public float SecondProgress
    {
        get { return _secondProgress; }
        set
        {
            _secondProgress = Mathf.Clamp01(value);
            // The second bar hides whenever the first progress is zero, whatever its own value, so
            // set Progress before SecondProgress so this check sees the current first value.
            if (Mathf.Approximately(_progress, 0f))
            {
                _secondProgressSprite.width = _vertical ? _secondProgressSprite.width : 0;
                _secondProgressSprite.height = _vertical ? 0 : _secondProgressSprite.height;
                _secondProgressSprite.enabled = false;
            }
            else
            {
                // With _maxSize 100 and a value of 0.456, the width becomes 46 in horizontal mode
                // and the height is untouched.
                _secondProgressSprite.width = _vertical ? _secondProgressSprite.width : Mathf.RoundToInt(_maxSize * _secondProgress);
                _secondProgressSprite.height = _vertical ? Mathf.RoundToInt(_maxSize * _secondProgress) : _secondProgressSprite.height;
                _secondProgressSprite.enabled = true;
            }
        }
    }

    public float Progress
    {
        get { return _progress; }
        set
        {
            _progress = Mathf.Clamp01(value);
            if (Mathf.Approximately(_progress, 0f))
            {
                _progressSprite.width = _vertical ? _progressSprite.width : 0;
                _progressSprite.height = _vertical ? 0 : _progressSprite.height;
                _progressSprite.enabled = false;
            }
            else
            {
                _progressSprite.enabled = true;
                _progressSprite.width = _vertical ? _progressSprite.width : Mathf.RoundToInt(_maxSize * _progress);
                _progressSprite.height = _vertical ? Mathf.RoundToInt(_maxSize * _progress) : _progressSprite.height;
            }
        }
    }

    private void OnEnable()
    {
        //Give the set method the current value to make sure
        //that the progress is a valid amount and that the sprite
        //is absent if it's supposed to be
        Progress = _progress;
        // Must come after Progress, because SecondProgress reads _progress.
        SecondProgress = _secondProgress;
    }

    public void SetSpriteColor(Color color)
    {
        _progressSprite.color = color;
    }

    public void SetSecondSpriteColor(Color color)
    {
        _secondProgressSprite.color = color;
    }
}
