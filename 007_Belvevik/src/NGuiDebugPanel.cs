/*
 * Popout panel that lists log lines stored in KotrContext, filtered by a log context and a highest
 * log level chosen from two popup lists. Start fills both lists from the LogLevel and
 * LogContextType enums and marks the panel initialised, after which each selection change rebuilds
 * the label text. Appear attaches the panel under the AlertTarget object and reveals it. Once
 * dismissal completes, the object named DigitDebugConsole is destroyed.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;
using Belvevik.Kotr.Context;

public class NGUIDebugPanel : PopoutPanel {

	public GameObject _holder;
	public UIPopupList _logLevels;
	public UIPopupList _logContexts;
	public UILabel _logLabel;
	public UIDraggablePanel _scrollingPanel;

	private bool _refreshNeeded;
	private bool _initialised;

	void Start () {

		// Levels run up to and including END, so END can be selected and is the default; contexts
		// stop before END.
		for (int i = 0; i <= (int) LogLevel.END; i++) {
			_logLevels.items.Add(((LogLevel) i).ToString());
		}

		for (int i = 0; i < (int) LogContextType.END; i++) {
			_logContexts.items.Add(((LogContextType) i).ToString());
		}

		_logLevels.selection = LogLevel.END.ToString();
		_logContexts.selection = _logContexts.items[0];

		_initialised = true;

	}

	void Update () {
		if (_refreshNeeded) {
			_scrollingPanel.ResetPosition();
			_scrollingPanel.UpdateScrollbars(true);
			gameObject.GetComponent<UIPanel>().Refresh();
			_refreshNeeded = false;
		}
	}

	public void MakeVisible(bool visible) {
   		_holder.SetActive(visible);
	}

	public void MakeVisibleToggle()  {
   		_holder.SetActive(!_holder.activeSelf);
	}

	protected override void StartRevealing() {
	}

	protected override void DismissedComplete() {
		GameObject debugConsoleGo = GameObject.Find("DigitDebugConsole");
		Destroy(debugConsoleGo);
	}

	public void Appear() {
		GameObject olayTarget = GameObject.FindWithTag("AlertTarget");
		transform.parent = olayTarget.transform;
		transform.localPosition = dismissPosition;
		transform.localScale = Vector3.one;
		RevealPanel();
	}

	void OnNGuiEventChange () {
		// Selection events that arrive before Start has filled the lists are ignored.
		if (_initialised) {

			// List positions match enum values because Start added the items in enum order. The
			// loop prints every level from 0 through the selected one, so selecting the third
			// level prints levels 0, 1 and 2.
			int levelsIndex = _logLevels.items.IndexOf(_logLevels.selection);
			LogContextType contextType = (LogContextType) _logContexts.items.IndexOf(_logContexts.selection);
			string output = string.Empty;
			for (int i = 0; i <= levelsIndex; i++) {
				LogLevel level = (LogLevel) i;
				foreach (string s in KotrContext.Instance.Logs[contextType][level]) {
					output += level + " | " + s  + "\n";
				}
			}

			_logLabel.text = output;
		}
	}

	void OnNguiBackClick () {
		DismissPanel();
	}

	void OnNguiEventConsoleClick () {
	}



}
