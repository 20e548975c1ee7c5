using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Belveza.Forms {
    /// <summary>
    /// What a COM caller needs of the data list dialog handed out by IDialogTools.
    /// </summary>
    [Guid("C13BC6AD-03BE-4160-BBDF-E4204ED2DFCD")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDataListDialog {
        object DataSource { get; set; }
        string DataCaption { get; set; }
        DialogResult ShowDialog();
    }
}
