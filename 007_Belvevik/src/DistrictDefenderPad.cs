/*
 * Fades a district pad's incoming-attack panel, particle trail and army token toward target
 * states, and shows the remaining travel time of an attacking commander. The setters only store a
 * target of 0 or 1. Update then moves the real alpha toward that target by deltaTime × fadespeed,
 * so at a fadespeed of 4 a full fade takes 0.25 s. SetIncomingAttackData switches the attack
 * visuals and keeps the data whose travel time feeds the label.
 */
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;


public class DistrictDefenderPad : MonoBehaviour 
{

	[SerializeField] UISprite _armyToken;
	[SerializeField] UISprite _armyPad;
	[SerializeField] UISprite _pad;
	[SerializeField] UIPanel _incomingAtkPanel;
	[SerializeField] UILabel _incomingAtkTime;
	[SerializeField] ParticleFollowLine _particleAnimator;
	public int CommanderId = -1;
	public string DistrictId;
	float fadespeed = 4f;
	float _targetAlpha = 0;
	float _targetAlphaArmyToken = 0;
	CommanderMapData _incomingAttackData = null;
	
	public UISprite GetHoverSprite()
	{
		return _pad;
	}
	
	void Awake()
	{
		// Both start invisible; this class never changes _pad's alpha again and only hands it out
		// through GetHoverSprite.
		_incomingAtkPanel.alpha = 0;
		_pad.alpha = 0;
	}
	
	public void SetIncomingAttackData(bool enabled, CommanderMapData data = null)
	{
		Animate = enabled;
		_incomingAttackData = data;
	}
	
	void Update()
	{
		if (_targetAlpha == 1f)
		{
			// Particle counts change per frame, not per second: they grow by 2 up to
			// maxParticlesNeeded while the target is on, and shrink by 3 down to 0 while it is
			// off.
			if (_particleAnimator != null)
				_particleAnimator.numParticles = Mathf.Clamp(_particleAnimator.numParticles + 2, 0, _particleAnimator.maxParticlesNeeded);
			_incomingAtkPanel.alpha = Mathf.Min(_incomingAtkPanel.alpha + Time.deltaTime * fadespeed, 1f);
		}
		else
		{
			if (_particleAnimator != null)
				_particleAnimator.numParticles = Mathf.Clamp(_particleAnimator.numParticles - 3, 0, _particleAnimator.maxParticlesNeeded);
			_incomingAtkPanel.alpha = Mathf.Max(_incomingAtkPanel.alpha - Time.deltaTime * fadespeed, 0f);		
		}
		
		if (_targetAlphaArmyToken == 1f)
		{
			_armyToken.alpha = Mathf.Min(_armyToken.alpha + Time.deltaTime * fadespeed, 1f);
		}
		else
		{
			_armyToken.alpha = Mathf.Max(_armyToken.alpha - Time.deltaTime * fadespeed, 0f);		
		}
		
		if(_incomingAttackData != null)
		{
			// Once travel time reaches 0, the panel target turns off so it fades out, but the
			// label keeps updating for as long as the data stays set.
			if(_incomingAttackData.Commander.TravelTimeRemaining <= 0) Animate = false;
			_incomingAtkTime.text = L10NUtils.LocalizeTimeToTwoDegrees(_incomingAttackData.Commander.TravelTimeRemaining);
		}
		
	}

	public bool ShowArmyToken
	{
		set
		{
			_targetAlphaArmyToken = value ? 1 : 0;
		}
	}
	/// <summary>
	/// Writes the same army-token target as ShowArmyToken.
	/// </summary>
	public bool Enabled
	{
		set
		{
			_targetAlphaArmyToken = value ? 1 : 0;
		}		
	}
	
	public bool Animate
	{
		set
		{
			_targetAlpha = value ? 1 : 0;
		}
	}
}
