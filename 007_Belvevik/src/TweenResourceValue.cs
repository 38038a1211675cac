/*
 * Tweens a ResourceUI's Current value between two longs while pulsing its label and icon. Begin
 * tints the label grey for a decrease and grey-blue otherwise, keeping the caller's alpha, and
 * starts ping-pong scale tweens only when no pulse is running, then flags the resource as pulsing
 * and updating. On the finishing frame OnUpdate removes the scale tweens, restores label scale,
 * colour and icon scale from the stored start values, and clears both flags.
 */
using System;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// With conversion of resources from "1.2k" to long, tweening becomes wonky or doesn't work, but we still want to tween; this does that
/// NOTE: Copied from TweenLabelCount
/// </summary>
[AddComponentMenu("NGUI/Tween/ResourceValue")]
public class TweenResourceValue : UITweener
{
	public long from;
	public ResourceUI resource;
	public float textStartSize;
	public Vector3 iconStartScale;
	public Color textStartColor;
	public long to = 1;
	
	protected override void OnUpdate(float factor, bool isFinished) {
		// Linear interpolation rounded to a whole value: from 1000 to 2000 at factor 0.3 gives
		// 1300.
		resource.Current = (long)System.Math.Round(this.from * (1.0f - factor) + this.to * factor);

		if (isFinished) {
			if (resource._valueLabel && resource._valueLabel.gameObject.GetComponent<TweenScale>() != null) {
			    UnityEngine.Object.Destroy (resource._valueLabel.gameObject.GetComponent<TweenScale>());
				
				resource._valueLabel.color = NGUITools.ParseColor(Utilities.COLOR_White, 1);
				resource._valueLabel.transform.localScale = new Vector3(textStartSize, textStartSize, 1f);
			}

			if (resource._icon != null && resource._icon.gameObject.GetComponent<TweenScale>() != null) {
				UnityEngine.Object.Destroy (resource._icon.gameObject.GetComponent<TweenScale>());
				resource._icon.transform.localScale = iconStartScale;
			}
			
			if (resource._valueLabel) {
				resource._valueLabel.color = textStartColor;
			}
			// Clearing startedPulse lets the next Begin start a fresh pulse.
			resource.startedPulse = false;
			resource.Updating = false;
		}
	}
	
	static public TweenResourceValue Begin (ResourceUI resource, float duration, long startQty, long targetQty, 
	                                    float textStartSize, float textMaxPulseSize, float iconMaxPuleScale, 
	                                    Vector3 iconStartScale, Color textStartColor) {
		TweenResourceValue comp = UITweener.Begin<TweenResourceValue>(resource.gameObject, duration);
		comp.from = startQty;
		comp.to = targetQty;
		comp.resource = resource;
		comp.textStartSize = textStartSize;
		comp.iconStartScale = iconStartScale;
		comp.textStartColor = textStartColor;

		if (resource._valueLabel) {
			// A falling value tints the label grey, a rising or equal one grey-blue; the second
			// assignment keeps that tint but takes textStartColor's alpha.
			if (startQty > targetQty) {
				resource._valueLabel.color = NGUITools.ParseColor(Utilities.COLOR_Grey, 1);
				resource._valueLabel.color = new Color(resource._valueLabel.color.r, resource._valueLabel.color.g, resource._valueLabel.color.b, textStartColor.a);
			} else {
				resource._valueLabel.color = NGUITools.ParseColor(Utilities.COLOR_GreyBlue, 1);
				resource._valueLabel.color = new Color(resource._valueLabel.color.r, resource._valueLabel.color.g, resource._valueLabel.color.b, textStartColor.a);
			}
		}

		// While a pulse is running, further Begin calls reuse it. The icon target is relative to
		// its current scale: scale 1 with factor 1.2 aims at 1.2 on x and y, with z fixed at 1.
		if (!resource.startedPulse) {
			if (resource._valueLabel) {
				TweenScale scaleResource = TweenScale.Begin(resource._valueLabel.gameObject, 0.5f, new Vector3(textMaxPulseSize, textMaxPulseSize, 1f));
				scaleResource.style = UITweener.Style.PingPong;
			}
			
			if (resource._icon != null) {
				Vector3 scale = resource._icon.transform.localScale;
				TweenScale scaleIcon = TweenScale.Begin(resource._icon.gameObject, 0.5f, new Vector3(scale.x * iconMaxPuleScale, scale.y * iconMaxPuleScale, 1f));
				scaleIcon.style = UITweener.Style.PingPong;
			}
		}
		
		resource.startedPulse = true;
		resource.Updating = true;
		
		return comp;
	}
}
