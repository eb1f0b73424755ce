/*
 * Every Show overload fills in defaults and ends in the four-argument Show. That Show hands the
 * dialog to ShowMessage when a handler is set and returns its answer; otherwise it maps the
 * library's buttons and icon to a WinForms MessageBox and maps the clicked button back.
 * ID2Msg_Localization resolves message ids through GetLocalizedText and falls back to the id
 * itself.
 */
using System.Windows.Forms;

namespace BRISATIX.ECAD.DAL
{
    /// <summary>
    /// Message boxes of the data layer. The caller may hand the dialogs to its own UI through
    /// ShowMessage and supply the localized texts through GetLocalizedText; otherwise a WinForms
    /// message box is shown and a message id stands for its text.
    /// </summary>
    public static class MsgBox
    {
        public delegate MsgDialogResult ShowMessageDelegate(string text, string caption, MsgBoxButtons buttons, MsgBoxIcon icon);
        public delegate string LocalizedTextDelegate(string id);

        /// <summary>
        /// When ShowMessage is set, no WinForms box is shown. DselectCreateDBOrUpdateDB also asks
        /// its question through this handler instead of opening its form.
        /// </summary>
        public static ShowMessageDelegate ShowMessage;
        public static LocalizedTextDelegate GetLocalizedText;

        public static string ID2Msg_Localization(string id)
        {
            // A missing delegate, or a null result from it, leaves the id itself as the text.
            string text = GetLocalizedText == null ? null : GetLocalizedText(id);
            return text ?? id;
        }

        public static MsgDialogResult Show(string text)
        {
            return Show(text, string.Empty, MsgBoxButtons.OK, MsgBoxIcon.None);
        }

        public static MsgDialogResult Show(string text, string caption, MsgBoxIcon icon)
        {
            return Show(text, caption, MsgBoxButtons.OK, icon);
        }

        public static MsgDialogResult Show(string text, string caption, MsgBoxButtons buttons)
        {
            return Show(text, caption, buttons, MsgBoxIcon.None);
        }

        public static MsgDialogResult Show(string text, string caption, MsgBoxButtons buttons, MsgBoxIcon icon)
        {
            // The hook is checked first, so the mapping below runs only without a handler.
            if (ShowMessage != null)
            {
                return ShowMessage(text, caption, buttons, icon);
            }

            // AbortRetry maps to AbortRetryIgnore, so clicking Ignore reaches the default case
            // below and returns None.
            MessageBoxButtons formButtons = buttons == MsgBoxButtons.YesNo ? MessageBoxButtons.YesNo
                : buttons == MsgBoxButtons.RetryCancel ? MessageBoxButtons.RetryCancel
                : buttons == MsgBoxButtons.AbortRetry ? MessageBoxButtons.AbortRetryIgnore
                : MessageBoxButtons.OK;
            // None, and any value not listed, shows no icon.
            MessageBoxIcon formIcon = icon == MsgBoxIcon.Warn ? MessageBoxIcon.Warning
                : icon == MsgBoxIcon.Error ? MessageBoxIcon.Error
                : MessageBoxIcon.None;

            // Buttons with no match in MsgDialogResult, such as Ignore, return None.
            switch (MessageBox.Show(text, caption, formButtons, formIcon))
            {
                case DialogResult.OK: return MsgDialogResult.OK;
                case DialogResult.Cancel: return MsgDialogResult.Cancel;
                case DialogResult.Abort: return MsgDialogResult.Abort;
                case DialogResult.Retry: return MsgDialogResult.Retry;
                case DialogResult.Yes: return MsgDialogResult.Yes;
                case DialogResult.No: return MsgDialogResult.No;
                default: return MsgDialogResult.None;
            }
        }
    }
}
