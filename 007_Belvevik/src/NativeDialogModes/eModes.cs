/*
 * Native dialog modes; WEBVIEW_DIALOG_MODE is value 0 and the default.
 */
using UnityEngine;

namespace NativeDialogModes
{
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE,
        FAST_APP_SWITCH_SHARE_DIALOG
    }
}
