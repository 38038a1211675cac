/*
 * Animates a sprite by rewriting its mesh's UV coordinates. HandleCommand takes a clip from the
 * SpriteClipHolder on the same object and sets the playback rate, the start frame and the loop
 * mode. While the animation plays and the renderer is visible, each Update adds elapsed time, and
 * updateAnimationIndex moves the frame forward. UpdateUVs then maps the stored base UVs into that
 * frame's texture rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belvevik.Shared.Animations
{
[RequireComponent(typeof (MeshFilter))]
[RequireComponent(typeof (SpriteClipHolder))]
public class SpriteAnimPlayer : MonoBehaviour
{
	private SpriteClipHolder _sch;
	private MeshFilter _mesh;
	private MeshRenderer _renderer;
	private bool _playingAnimation;
	private int _animationIndex;
	private bool _playingForward;
	private float _deltaTime;
	public float _rate;
	private SpriteAnimPlayerLoopType _loop;
	private RuntimeClip _currentClip;
	/// <summary>
	/// These are the base UVs in the 0 to 1 range. UpdateUVs needs them set, and its scratch array
	/// is sized from them once.
	/// </summary>
	public Vector2[] _originalUVs;
	private Vector2[] _newUvs;

	private void Awake()
	{
		_sch = (SpriteClipHolder)GetComponent(typeof(SpriteClipHolder));
		_mesh = (MeshFilter)GetComponent(typeof(MeshFilter));
		_mesh.mesh.MarkDynamic();
		_renderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
		_playingAnimation = false;
	}

	private void Start()
	{
		if (_originalUVs != null)
		{
			UpdateUVs();
		}
	}

	private void OnDisable()
	{
		if (_originalUVs != null)
		{
			UpdateUVs();
		}
	}

	private void Update()
	{
		// Time only builds up while the renderer is visible, so an animation that is offscreen
		// pauses instead of skipping ahead.
		if (_playingAnimation && _renderer.isVisible)
		{
			_deltaTime += Time.deltaTime;
			bool endHit;
			if (updateAnimationIndex(out endHit))
			{
				// On the ending step the index has already moved but the UVs are not rewritten, so
				// the last drawn frame stays on screen.
				if (!endHit)
				{
					UpdateUVs();
				}
			}
			if (endHit)
			{
				_playingAnimation = false;
			}
		}
	}

	private void UpdateUVs()
	{
		if (_currentClip != null && _currentClip.frames != null)
		{
			Rect uvRect = _currentClip.frames[_animationIndex].uvBounds;
			if (_newUvs == null)
			{
				_newUvs = new Vector2[_originalUVs.Length];
			}
			for (int i = 0; i < _originalUVs.Length; i++)
			{
				// For example, base (1, 0.5) with rect x 0.25, y 0, width 0.25 and height 0.5
				// becomes (0.5, 0.25).
				_newUvs[i].x = _originalUVs[i].x * uvRect.width + uvRect.x;
				_newUvs[i].y = _originalUVs[i].y * uvRect.height + uvRect.y;
			}
			_mesh.mesh.uv = _newUvs;
		}
	}

	public void HandleCommand(string clipName, SpriteAnimPlayerCommandTypes action, SpriteAnimPlayerLoopType loop, int framesPerSecond, int frameOffset)
	{
		if (action == SpriteAnimPlayerCommandTypes.SAPCT_PLAY)
		{
			_currentClip = _sch.Clips[clipName];
			_playingAnimation = true;
			// The offset wraps into the clip, so an offset of 7 in a 5-frame clip starts at frame
			// 2.
			_animationIndex = frameOffset % _currentClip.frames.Length;
			_deltaTime = 0.0F;
			_rate = 1.0F / framesPerSecond;
			_loop = loop;
		}
		else
		{
			_playingAnimation = false;
		}
	}

	public bool updateAnimationIndex(out bool endHit)
	{
		int previousIndex = _animationIndex;
		endHit = false;
		// At most one frame advances per call. With a rate of 0.1 and 0.25 built up, one step
		// leaves 0.15 for the next calls.
		if (_rate < _deltaTime)
		{
			_deltaTime = _rate > 0 ? _deltaTime - _rate : 0;
			switch (_loop)
			{
			// Traced on 4 frames starting at 0, the order is 0,1,2,3,2,1,2,3, so frame 0 appears
			// only at the start.
			case SpriteAnimPlayerLoopType.SAPLT_PINGPONGLOOP:
				if (_playingForward)
				{
					if (_animationIndex + 1 >= _currentClip.frames.Length)
					{
						_playingForward = !_playingForward;
					}
				}
				else
				{
					if (_animationIndex - 1 <= 0)
					{
						_playingForward = !_playingForward;
					}
				}
				if (_playingForward)
				{
					_animationIndex++;
				}
				else
				{
					_animationIndex--;
				}
				break;
			case SpriteAnimPlayerLoopType.SAPLT_LOOP:
				if (++_animationIndex >= _currentClip.frames.Length)
				{
					_animationIndex = 0;
				}
				break;
			case SpriteAnimPlayerLoopType.SAPLT_ONCE:
				if (++_animationIndex >= _currentClip.frames.Length)
				{
					_animationIndex = 0;
					endHit = true;
				}
				break;
			// Plays forward and then back. The step from index 1 toward 0 sets endHit, so frame 0
			// is not drawn on the way back.
			case SpriteAnimPlayerLoopType.SAPLT_PINGPONG:
				if (_playingForward)
				{
					if (_animationIndex + 1 >= _currentClip.frames.Length)
					{
						_playingForward = !_playingForward;
					}
				}
				else
				{
					if (_animationIndex - 1 <= 0)
					{
						endHit = true;
					}
				}
				if (_playingForward)
				{
					_animationIndex++;
				}
				else
				{
					_animationIndex--;
				}
				break;
			}
		}
		// Returns true when the frame changed, so Update only rewrites UVs when the index
		// actually moved.
		return (previousIndex != _animationIndex);
	}
}

public class RuntimeClip
{
	public RuntimeFrame[] frames;
}

public class SpriteClipHolder : MonoBehaviour
{
	/// <summary>
	/// HandleCommand looks clips up here by name, and a missing name makes the indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<string, RuntimeClip> Clips;
}

}
