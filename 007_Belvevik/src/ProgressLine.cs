/*
 * Draws four spline progress lines and fills them in order to show province progress. Start builds
 * each line from the local positions of its own set of target transforms, and every line keeps one
 * color per segment. ShowProvinceProgress fills the earlier lines at once and arms Update to
 * animate the current line from 0 to full after a delay; when it is nearly full, Update sets the
 * animator bool for that province once and plays a sound. SetProvince fills lines without any
 * animation.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Vectrosity;
using Belvevik.Kotr;

public class ProgressLine : MonoBehaviour {
	[SerializeField]
	private Animator[] _animatorToTrigger;
	[SerializeField]
	private string _triggerName;
    [SerializeField]
    private float _lerpSmooth = 0.5f;
	[SerializeField]   
	private Transform[] targetPoints1;  
	[SerializeField]   
	private Transform[] targetPoints2;  
	[SerializeField]   
	private Transform[] targetPoints3;  
	[SerializeField]   
	private Transform[] targetPoints4;  
	[SerializeField]   
	private GameObject _progressLineHolder;
	[SerializeField]   
	private Material _lineMaterial;
	[SerializeField]   
	private Color _lineColor;
	[SerializeField]   
	private Color _lineColorUnfilled;
	[SerializeField]   
	private Camera _renderCamera;
    [SerializeField]
    private float _delayDots = 1.5f;

    /// <summary>
    /// Update does nothing until Time.time passes this value.
    /// </summary>
    private float _delayUpdateTime = 0f;
    private float _scaleTexture = 1f;
    private VectorLine[] _progressLines;
    /// <summary>
    /// One color array per line, with one entry per segment, so its length is the line's point
    /// count minus one.
    /// </summary>
    private Color[][] _colors;
    private float _progress;
    private float _targetprogress;
    private int _provinceStart;
    private float _totalTime;
    private bool _triggered;

    public AudioClip combinedAudio;
    private AudioManager _audioManager;

    /// <summary>
    /// Fetches the audio manager on first use and plays nothing when no clip is assigned.
    /// </summary>
    private void PlaySound()
    {
        if (_audioManager == null)
        {
            _audioManager = ClientSingleton.Instance.AudioManager;
        }

        if (combinedAudio != null)
        {
            _audioManager.PlaySoundClip(combinedAudio);
        }
    }

    private void Start()
    {
        _progressLines = new VectorLine[4];
        _colors = new Color[4][];
        var points = new Vector3[targetPoints1.Length];
        for (int count = 0; count < targetPoints1.Length; count++)
        {
            points[count] = targetPoints1[count].localPosition;
        }
        CreateProgressLine(0, points);
        // Every line has 51 points, so each color array gets 50 entries.
        _colors[0] = new Color[_progressLines[0].points3.Length - 1];
        points = new Vector3[targetPoints2.Length];
        for (int count = 0; count < targetPoints2.Length; count++)
        {
            points[count] = targetPoints2[count].localPosition;
        }
        CreateProgressLine(1, points);
        _colors[1] = new Color[_progressLines[1].points3.Length - 1];
        points = new Vector3[targetPoints3.Length];
        for (int count = 0; count < targetPoints3.Length; count++)
        {
            points[count] = targetPoints3[count].localPosition;
        }
        CreateProgressLine(2, points);
        _colors[2] = new Color[_progressLines[2].points3.Length - 1];
        points = new Vector3[targetPoints4.Length];
        for (int count = 0; count < targetPoints4.Length; count++)
        {
            points[count] = targetPoints4[count].localPosition;
        }
        CreateProgressLine(3, points);
        _colors[3] = new Color[_progressLines[3].points3.Length - 1];
    }

    public void ShowProvinceProgress(int targetProvinceIndex)
    {
        _delayUpdateTime = Time.time + _delayDots;
        _provinceStart = Mathf.Clamp(targetProvinceIndex - 1, 0, _animatorToTrigger.Length - 1);
        _progress = 0f;
        _targetprogress = 1f;
        _triggered = false;
        _totalTime = 0f;

		for (int i = 0; i < _provinceStart; i++) {
			ShowProgress(i, 1f);
		}

        ShowProgress(_provinceStart, _progress);
    }

	/// <summary>
	/// Fills the lines before the given index and leaves that line empty. Because progress and
	/// target are both 0, Update neither animates nor triggers the animator afterwards.
	/// </summary>
	public void SetProvince(int filledProvincesIndex)
	{
		_provinceStart = Mathf.Clamp (filledProvincesIndex, 0, _animatorToTrigger.Length - 1);
		_progress = 0f;
		_totalTime = 0f;
		_targetprogress = 0f;

		if (filledProvincesIndex > 0)
		{
			for (int i =0; i < filledProvincesIndex; i++)
			{
				ShowProgress(i, 1f);
			}
		}
		ShowProgress(filledProvincesIndex, _progress);
	}

    void Update()
    {
        if (Time.time > _delayUpdateTime)
        {
            if (!Mathf.Approximately(_progress, _targetprogress)) {
                _totalTime += _lerpSmooth * Time.deltaTime;
                // Lerp clamps its third value to 1, so progress ends exactly at the target. With a
                // smoothing of 0.5 that takes 2 seconds of time after the delay.
                _progress = Mathf.Lerp (0f, _targetprogress, _totalTime);
                ShowProgress (_provinceStart, _progress);
            } else if (_progress > 0.9f && !_triggered && _animatorToTrigger[_provinceStart] != null && !string.IsNullOrEmpty (_triggerName)) {
                _animatorToTrigger [_provinceStart].SetBool (_triggerName, true);
                _triggered = true;
                PlaySound ();
            }
        }
    }

    /// <summary>
    /// Indices of 4 and above are ignored and negative ones are clamped to 0. Example: 51 points at
    /// percent 0.5 gives point 25, so segments 0 to 24 take the filled color and the rest take the
    /// unfilled color.
    /// </summary>
    private void ShowProgress(int startFromProvinceIndex, float percent)
    {
        if (startFromProvinceIndex < 4)
        {
            startFromProvinceIndex = Mathf.Clamp(startFromProvinceIndex, 0, _progressLines.Length - 1);
            var point = (int)(_progressLines[startFromProvinceIndex].points3.Length * percent);
            for (int count = 0; count < _progressLines[startFromProvinceIndex].points3.Length - 1; count++)
            {
                _colors[startFromProvinceIndex][count] = count < point ? _lineColor : _lineColorUnfilled;
            }
            _progressLines[startFromProvinceIndex].SetColorsSmooth(_colors[startFromProvinceIndex]);
        }

    }

    /// <summary>
    /// Makes a 50-segment spline through the given points under the holder object, on the
    /// "3DScenes" layer, colored as unfilled, drawn in 3D, and stores it at the given index.
    /// </summary>
    private void CreateProgressLine(int progressLinesIndex, Vector3[] linePoints)
    {
        int layer = LayerMask.NameToLayer("3DScenes");

        VectorLine _progressLine;
        int segments = 50;
        _progressLine = new VectorLine("ProgressLine", new Vector3[segments + 1], _lineMaterial, 0.5f, LineType.Continuous);
        _progressLine.vectorObject.transform.parent = _progressLineHolder.transform;
        _progressLine.vectorObject.transform.localPosition = Vector3.zero;
        _progressLine.vectorObject.transform.localRotation = Quaternion.identity;
        _progressLine.vectorObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _progressLine.joins = Joins.Weld;
        _progressLine.maxWeldDistance = 0.1f;
        _progressLine.MakeSpline(linePoints);
        _progressLine.layer = layer;
        _progressLine.SetColor(_lineColorUnfilled);
        // Vectrosity draws the lines with this camera; it is set again each time a line is
        // created.
        VectorLine.SetCamera(_renderCamera);
        _progressLine.SetTextureScale(_scaleTexture);
        _progressLine.AddNormals();
        _progressLine.Draw3D();
        _progressLines[progressLinesIndex] = _progressLine;
    }

    /// <summary>
    /// Releases every line that Start created through VectorLine.Destroy.
    /// </summary>
    void OnDestroy()
        {
        if (_progressLines.Length > 0)
        {
            for (int count = 0; count < _progressLines.Length; count++)
            {
                VectorLine.Destroy(ref _progressLines[count]);
            }
        }
    }
}
