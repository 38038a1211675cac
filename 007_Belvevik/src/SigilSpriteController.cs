/*
 * Shows one kingdom's sigil in a UISprite. The owner is set through SetupSigilOwner, or from the
 * player's own kingdom when _ourSigil is set. SetupSprite asks either the large or the regular
 * sigil manager for the sprite, chosen by display height. The callback applies the atlas and
 * sprite, sizes the sprite and fades it in. A coroutine repeats the request every second while the
 * object is active, and a render texture recreation event makes the sprite transparent until the
 * next callback. A one-time lazy setup guards every entry point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using UnityEngine;

public class SigilSpriteController : MediatedUi
{
	public enum SigilReferenceMode
	{
		CREATE_AND_DESTROY,
		MANUAL
	}
	
	public string UserId
	{
		get;
		protected set;
	}

	public string KingdomName
	{
		get;
		protected set;
	}

	/// <summary>
	/// CREATE_AND_DESTROY requests the sprite in Start and clears the owner in OnDestroy; MANUAL
	/// leaves both to the caller.
	/// </summary>
	[SerializeField] private SigilReferenceMode _referenceMode = SigilReferenceMode.CREATE_AND_DESTROY;
	[SerializeField] private bool _ourSigil = false;
	[SerializeField] private float _spriteHeight;
	[SerializeField] private UISprite _sprite;

	private SigilManager _sigilManager;
	private bool _setup;

	public bool IsOurSigil
	{
		get
		{
			return _ourSigil;
		}
	}

	public UISprite Sprite
	{
		get
		{
			return _sprite;
		}
	}

	public float Height
	{
		get
		{
			return _spriteHeight;
		}
		set
		{
			_spriteHeight = value;
		}
	}

	/// <summary>
	/// Awake, Start, OnEnable, OnDestroy and SetupSigilOwner may each be the first to run, so the
	/// body runs once, and the flag is set before any other step.
	/// </summary>
	private void SetupIfRequired()
	{
		if (!_setup)
		{
			_setup = true;
			if (_sprite == null)
			{
				// A sprite found here starts fully transparent, which leaves room for the fade-in.
				_sprite = GetComponent<UISprite>();
				_sprite.alpha = 0f;
			}

			_sigilManager = ClientSingleton.Instance.SigilManager;
			// This is a static event, so removing the handler before adding it prevents double
			// registration, and OnDestroy removes it again.
			Belvevik.Kotr.Events.SigilManager.OnRenderTextureRecreateDelegate -= FadeOutSigils;
			Belvevik.Kotr.Events.SigilManager.OnRenderTextureRecreateDelegate += FadeOutSigils;

			UserId = string.Empty;
			KingdomName = string.Empty;

			if (_ourSigil)
			{
				SetupForPlayerKingdom();
			}
		}
	}

	private void FadeOutSigils()
	{
		_sprite.alpha = 0f;
	}

	public void SetupForPlayerKingdom()
	{
		SetupSigilOwner(SettlementService.GetUserId(), SettlementService.GetKingdomName(), true);
	}

	protected override void Awake()
	{
		base.Awake();
		SetupIfRequired();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		SetupIfRequired();
		Belvevik.Kotr.Events.SigilManager.OnRenderTextureRecreateDelegate -= FadeOutSigils;

		if (_referenceMode == SigilReferenceMode.CREATE_AND_DESTROY)
		{
			ReleaseSprite();
		}
	}

	private void Start()
	{
		SetupIfRequired();

		if (_referenceMode == SigilReferenceMode.CREATE_AND_DESTROY)
		{
			SetupSprite();
		}

		StartCoroutine(RefreshSigilLink());
	}

    private void OnEnable()
    {
        SetupIfRequired();
        SetupSprite();
		StartCoroutine(RefreshSigilLink());
	}

	private bool HasSetupSpriteData()
	{
		return !string.IsNullOrEmpty(UserId);
	}

	/// <summary>
	/// Returns early unless both the target sprite and the delivered sprite exist. It then applies
	/// the atlas and sprite name and refreshes the UVs before sizing.
	/// </summary>
	private void SetSigilCallback(string userID, UIAtlas.Sprite sprite)
	{
		if (_sprite == null || sprite == null)
		{
			return;
		}

		UIAtlas atlas = _sigilManager.GetAtlas();

		_sprite.atlas = atlas;
		_sprite.spriteName = sprite.name;
		_sprite.MarkAsChanged();
		_sprite.UpdateUVs(true);
		
		UIAtlas.Sprite sp = sprite;
		if (sp == null)
		{
			return;
		}

		bool isTexCoords = atlas.coordinates == UIAtlas.Coordinates.TexCoords;
		Rect r = sp.outer;
		float diviser = 1.2f;
		
		// For TexCoords atlases the normalized rect is turned into pixels by the texture size.
		// Width is divided by 1.2 before scaling. For example, with a 512x512 atlas, a 0.125x0.125
		// rect and a height of 48, outerH is 64, outerW is 53 and the scale is 0.75, which gives
		// 48x40.
		int outerH = Mathf.RoundToInt(Mathf.Abs(r.height * (isTexCoords ? atlas.texture.height : 1)));
		int outerW = Mathf.RoundToInt(Mathf.Abs(r.width * (isTexCoords ? atlas.texture.width : 1) / diviser));

		// A zero outer height leaves the scale at 1, avoiding a division by zero.
		float scale = outerH > 0 ? _spriteHeight / outerH : 1;
		// A non-positive _spriteHeight keeps the sprite's pixel size unscaled.
		_sprite.height = _spriteHeight > 0 ? Mathf.RoundToInt(outerH * scale) : outerH;
		_sprite.width = _spriteHeight > 0 ? Mathf.RoundToInt(outerW * scale) : outerW;

		// Coroutines cannot start on an inactive object, so the fade is skipped there and the
		// alpha stays where it was.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeInSigil());
		}
	}

	/// <summary>
	/// Alpha rises by 2 per second after a one-frame wait, so a fade from 0 takes about half a
	/// second.
	/// </summary>
	private IEnumerator FadeInSigil()
	{
		while (_sprite.alpha < 1)
		{
			yield return null;
			_sprite.alpha = Mathf.Clamp01(_sprite.alpha + Time.deltaTime * 2f);
		}
	}

	/// <summary>
	/// Does nothing before setup or while no owner is set.
	/// </summary>
	public void SetupSprite()
	{
		if (!_setup)
		{
			return;
		}

		if (!HasSetupSpriteData())
		{
			return;
		}

		// Heights of 43 and above use the large sigil manager; smaller ones use the regular one.
		if (_spriteHeight >= 43f)
		{
			if (!ClientSingleton.Instance.SigilLargeManager.HasSigilConfig(UserId))
			{
				// The sprite is hidden only when the manager has no config for this user yet;
				// otherwise it keeps its current alpha during the request.
				_sprite.alpha = 0f;
			}

			ClientSingleton.Instance.SigilLargeManager.RequestSigil(UserId, SetSigilCallback);
		}
		else
		{
			if (!_sigilManager.HasSigilConfig(UserId))
			{
				_sprite.alpha = 0f;
			}

			_sigilManager.RequestSigil(UserId, SetSigilCallback);
		}

		if (_spriteHeight > 0)
		{
			// Scaling is applied only for a positive height.
			Utilities.ScaleCrest(_sprite, _spriteHeight);
		}
	}

	public void ReleaseSprite()
	{
		// Clearing the owner makes later SetupSprite calls, including those from the refresh loop,
		// return early.
		UserId = string.Empty;
		KingdomName = string.Empty;
	}

	/// <summary>
	/// The random start delay of 0.3 to 0.7 seconds spreads requests from many sigils over time.
	/// After it, requests repeat every second until the object is inactive, and OnEnable starts the
	/// loop again.
	/// </summary>
	private IEnumerator RefreshSigilLink()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.3f, 0.7f));

		while (gameObject.activeInHierarchy)
		{
			SetupSprite();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// The sprite is requested at once only when asked for and the object is active; otherwise the
	/// refresh loop or a later SetupSprite call picks up the new owner.
	/// </summary>
	public void SetupSigilOwner(string userId, string kingdomName, bool setupSprite = true)
	{
		SetupIfRequired();
		UserId = userId;
		KingdomName = kingdomName;
		if (setupSprite && gameObject.activeInHierarchy)
		{
			SetupSprite();
		}
	}
}
