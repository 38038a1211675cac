/*
 * Exposes a single public label, Text, for other code to fill.
 */
using UnityEngine;
using Belvevik.Shared.UI;

public class QueueNotification : MonoBehaviour {
	public UILabel Text;
}
