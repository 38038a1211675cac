/*
 * Shows one queue's item count in a bubble, which is green when items are ready to collect. It
 * also briefly shows a message holder that hides itself after queueTimeOut seconds.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using System;

public class QueueWidgetItem : MonoBehaviour {
	const float queueTimeOut = 1.5f;
	[SerializeField]
	UILabel _count;
	[SerializeField]
	UISprite _bubbleBG;
	[SerializeField]
	UISprite _bubbleBGGreen;
	[SerializeField]
	QueueMessageHolder _queueMessageHolder;
	public bool ShowComplete;

	public int Text {
		set {
			// A positive count shows the number; for example, 3 with ShowComplete true shows 3 on
			// the green bubble. Zero or less clears the text and hides both bubbles.
			if(value > 0) {
				_count.text = string.Empty + value;
				_bubbleBG.enabled = !ShowComplete;
				_bubbleBGGreen.enabled = ShowComplete;
			}
			else {
				_count.text = string.Empty;
				_bubbleBG.enabled = false;
				_bubbleBGGreen.enabled = false;
			}
		}
	}

	public void ShowQueueMessageHolder(bool oneLine, string text) {
		_queueMessageHolder.gameObject.SetActive(true);
		_queueMessageHolder.Show(oneLine, text);
		// Timing matches the column's message: the first hide to run cancels any later pending
		// ones.
		Invoke("HideQueueMessageHolder", queueTimeOut);
	}

	public void HideQueueMessageHolder() {
		try {
			if(IsInvoking("HideQueueMessageHolder"))
				CancelInvoke("HideQueueMessageHolder");
		}
		catch(Exception ex)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke HideQueueMessageHolder (msg: {0})", ex.Message));
		}

		_queueMessageHolder.gameObject.SetActive(false);
	}

}
