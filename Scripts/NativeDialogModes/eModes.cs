/*
 * Defines an enumeration with two values: webview dialog mode and fast-app-switch share dialog.
 */
namespace NativeDialogModes
{
    public enum eModes
    {
        WEBVIEW_DIALOG_MODE,
        FAST_APP_SWITCH_SHARE_DIALOG
    }
}
