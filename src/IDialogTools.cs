/*
 * COM interface of the dialog helpers. It covers a factory for the data list dialog, a form
 * screenshot, prompts for text, options and credentials, and question, info and alert boxes. The
 * ref parameters let the text, user name and password go in and come back.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Belveza.Forms {
    /// <summary>
    /// COM face of DialogTools.
    /// </summary>
    [Guid("5FA49386-E9A4-4490-B4BC-F64D9860B731")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDialogTools {
        IDataListDialog CreateDataListDialog();
        Image CaptureForm(Form form);
        bool PromptInput(string caption, ref string text);
        int PromptOptions(string caption, string[] options, int width, int height);
        bool PromptCredentials(string caption, ref string userName, ref string password);
        bool ShowQuestionBox(string txt, string caption, bool allowHtml);
        void ShowInfoBox(string txt, string caption, bool allowHtml);
        void ShowAlertBox(string txt, string caption, bool allowHtml);
    }
}
