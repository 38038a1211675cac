/*
 * A queue slot widget that adds one more build, recruit or research slot. Awake creates a premium
 * button under the expanded holder, and each click on it passes the slot's current Type to the
 * subscribed callback. Setting Type also sets the localized "+1" label. PremiumValue and
 * ResetButton go straight to the premium button, so they need Awake to have run first.
 */
using System;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class BuildSlotAdd : MonoBehaviour
{
	/// <summary>
	/// The callback receives the slot's Type as it is at click time, not as it was when the
	/// callback subscribed.
	/// </summary>
	public delegate void AddButtonClicked(QueueWindow.BuildType type);
	
	[SerializeField]
	private UIPanel _panel;
	[SerializeField]
	private UIDragPanelContents _dragPanelContents;
	
	[SerializeField]
	private GameObject _expandedHolder;
	[SerializeField]
	private UILabel _text;
	
	private AddButtonClicked _addButtonHandler;
	
	private PremiumButton _premiumButton;
	
	private QueueWindow.BuildType _type;
	
	/// <summary>
	/// The setter also rewrites the label; for example, RESEARCH gives "+1 " followed by the
	/// localized research text. Any other enum value stores the type but leaves the label text as
	/// it was.
	/// </summary>
	public QueueWindow.BuildType Type {
		get { return this._type; }
		set { 
			this._type = value;
			switch(value)
			{
			case QueueWindow.BuildType.BUILD:
				this._text.text = "+1 " + L10NUtils.Localize("queue_build_singular");
				break;
			case QueueWindow.BuildType.RECRUIT:
				this._text.text = "+1 " + L10NUtils.Localize("queue_recruit_singular");
				break;
			case QueueWindow.BuildType.RESEARCH:
				this._text.text = "+1 " + L10NUtils.Localize("queue_research_singular");
				break;
			}
		}

	}

	public int PremiumValue
	{
		set {
			this._premiumButton.PremiumValue = value;
		}
	}
	
	private void Awake()
	{
		// The button is created as a child of _expandedHolder, so it shows and hides along with
		// that holder.
		this._premiumButton = Utilities.InstantiatePrefab("PremiumbuttonWidget", _expandedHolder, true).GetComponent<PremiumButton>();
		this._premiumButton.transform.localPosition = new Vector3(182f, -30f, 0f);
		this._premiumButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
		
		this._premiumButton.OnClick += this.HandleAddClick;
	}
	
	public void SubscribeOnClick(AddButtonClicked callback)
	{
		// Removing the callback before adding it means a callback subscribed twice still runs only
		// once per click.
		this._addButtonHandler -= callback;
		this._addButtonHandler += callback;
	}
	
	public void ResetButton()
	{
		this._premiumButton.ResetButton();

	}
	
	/// <summary>
	/// Makes this slot clip with, and drag, the given scroll panel. The premium button is a
	/// separate widget, so it needs the same clipping panel set on it.
	/// </summary>
	public void SetParentPanel(UIPanel panel, UIDraggablePanel dragPanel)
	{
		this._panel.cascadeClipping = true;
		this._panel.parentClippingPanel = panel;
		this._dragPanelContents.draggablePanel = dragPanel;
		this._premiumButton.SetClippingPanel(panel);
	}
	
	private void HandleAddClick(GameObject go)
	{
		// With no subscriber, a click does nothing.
		if(this._addButtonHandler != null)
		{
			this._addButtonHandler(this.Type);
		}
	}

}
