/*
 * Shows one fraction as a sprite. Filled sprites fill; others stretch to a share of _maxSize along
 * their axis. The bar can be inverted so it shrinks as the value grows. The sprite can be swapped
 * at runtime: the old one is hidden and the current value is reapplied to the new one.
 */
using System;
using UnityEngine;

public class SimpleProgressBar : MonoBehaviour
{
    [SerializeField]
    private bool _vertical = false;
    [SerializeField]
    private UISprite _progressSprite;
    [SerializeField]
    private UISprite _backgroundSprite;
    [SerializeField]
    private float _progress = 0f;
    [SerializeField]
    private bool _invert = false;
    [SerializeField]
    private float _maxSize = 100f;

    public float MaxSize
    {
        get { return _maxSize; }
        set { _maxSize = value; }
    }
	
	public void SetSpriteColor(Color color)
	{
		_progressSprite.color = color;
	}
	
	public Color GetSpriteColor()
	{
		return _progressSprite.color;
	}
	
    public void SetBackgroundColor(Color color)
    {
        _backgroundSprite.color = color;
    }

    public UISprite ProgressSprite
    {
        get { return _progressSprite; }
        set
        {
            // The outgoing sprite is deactivated. The new value must not be null, since it is
            // activated without a check.
            if (_progressSprite != null)
                _progressSprite.gameObject.SetActive(false);

            _progressSprite = value;
            _progressSprite.gameObject.SetActive(true);
            // The setter inverts again, so the stored fraction is kept: with _invert on, a stored
            // 0.3 is passed as 0.7 and stored again as 1 - 0.7 = 0.3.
            Progress = _invert ? 1 - _progress : _progress;
        }
    }

    public float Progress
    {
        // Returns the stored, already inverted fraction, so with _invert on, setting 0.2 reads
        // back as 0.8.
        get { return _progress; }
        set
        {
            _progress = Mathf.Clamp01(_invert ? 1 - value : value);

            // Without a sprite only the stored value changes; it is applied when ProgressSprite is
            // assigned.
            if (_progressSprite == null) return;

            // At zero, Filled sprites get fillAmount 0 and others a zero width or height, and then
            // the sprite is disabled.
            if (Mathf.Approximately(_progress, 0f))
            {
                if (_vertical)
                {
                    if (_progressSprite.type == UISprite.Type.Filled)
                    {
                        _progressSprite.fillAmount = 0;
                    }
                    else
                    {
                        _progressSprite.height = 0;
                    }
                }
                else
                {
                    if (_progressSprite.type == UISprite.Type.Filled)
                    {
                        _progressSprite.fillAmount = 0;
                    }
                    else
                    {
                        _progressSprite.width = 0;
                    }
                }
                
                _progressSprite.enabled = false;
            }
            else
            {
                // Stays 1 if the conversion throws, as it does for NaN or values beyond the int
                // range. Convert.ToInt32 rounds halves to even, so _maxSize 100 at 0.125 gives 12.
                int size = 1;

                try
                {
                    size = Convert.ToInt32(_maxSize * _progress);
                }
                catch (Exception)
                {
                }
                
                if (_vertical)
                {
                    if (_progressSprite.type == UISprite.Type.Filled)
                    {
                        _progressSprite.fillAmount = _progress;
                    }
                    else
                    {
                        _progressSprite.height = size;
                    }
                }
                else
                {
                    if (_progressSprite.type == UISprite.Type.Filled)
                    {
                        _progressSprite.fillAmount = _progress;
                    }
                    else
                    {
                        _progressSprite.width = size;
                    }
                }

                _progressSprite.enabled = true;
            }
        }
    }
}
