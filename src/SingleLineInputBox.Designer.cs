using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Belveza.Forms;

public class SingleLineInputBox : InputBoxBase
{
  private IContainer? components = null;

  private SimpleButton cmdOK;

  private SimpleButton cmdCancel;

  private PanelControl panelMain;

  private TextEdit txtPromptText;

  private LabelControl lblPromptText;

  public SingleLineInputBox()
  {
    InitializeComponent();
    m_input = txtPromptText;
    m_prompt = lblPromptText;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }

    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    ComponentResourceManager resources = new ComponentResourceManager(typeof(SingleLineInputBox));
    cmdOK = new DevExpress.XtraEditors.SimpleButton();
    cmdCancel = new DevExpress.XtraEditors.SimpleButton();
    panelMain = new DevExpress.XtraEditors.PanelControl();
    txtPromptText = new DevExpress.XtraEditors.TextEdit();
    lblPromptText = new DevExpress.XtraEditors.LabelControl();
    ((System.ComponentModel.ISupportInitialize)panelMain).BeginInit();
    panelMain.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)txtPromptText.Properties).BeginInit();
    SuspendLayout();
    resources.ApplyResources(cmdOK, "cmdOK");
    cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
    cmdOK.Name = "cmdOK";
    resources.ApplyResources(cmdCancel, "cmdCancel");
    cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    cmdCancel.Name = "cmdCancel";
    resources.ApplyResources(panelMain, "panelMain");
    panelMain.Appearance.BackColor = (System.Drawing.Color)(resources.GetObject("panelMain.Appearance.BackColor"));
    panelMain.Appearance.FontSizeDelta = (int)(resources.GetObject("panelMain.Appearance.FontSizeDelta"));
    panelMain.Appearance.FontStyleDelta = (System.Drawing.FontStyle)(resources.GetObject("panelMain.Appearance.FontStyleDelta"));
    panelMain.Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("panelMain.Appearance.GradientMode"));
    panelMain.Appearance.Image = (System.Drawing.Image)(resources.GetObject("panelMain.Appearance.Image"));
    panelMain.Appearance.Options.UseBackColor = true;
    panelMain.Controls.Add(txtPromptText);
    panelMain.Controls.Add(lblPromptText);
    panelMain.Name = "panelMain";
    resources.ApplyResources(txtPromptText, "txtPromptText");
    txtPromptText.Name = "txtPromptText";
    txtPromptText.Properties.AccessibleDescription = resources.GetString("txtPromptText.Properties.AccessibleDescription");
    txtPromptText.Properties.AccessibleName = resources.GetString("txtPromptText.Properties.AccessibleName");
    txtPromptText.Properties.AutoHeight = (bool)(resources.GetObject("txtPromptText.Properties.AutoHeight"));
    txtPromptText.Properties.Mask.AutoComplete = (DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("txtPromptText.Properties.Mask.AutoComplete"));
    txtPromptText.Properties.Mask.BeepOnError = (bool)(resources.GetObject("txtPromptText.Properties.Mask.BeepOnError"));
    txtPromptText.Properties.Mask.EditMask = resources.GetString("txtPromptText.Properties.Mask.EditMask");
    txtPromptText.Properties.Mask.IgnoreMaskBlank = (bool)(resources.GetObject("txtPromptText.Properties.Mask.IgnoreMaskBlank"));
    txtPromptText.Properties.Mask.MaskType = (DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("txtPromptText.Properties.Mask.MaskType"));
    txtPromptText.Properties.Mask.PlaceHolder = (char)(resources.GetObject("txtPromptText.Properties.Mask.PlaceHolder"));
    txtPromptText.Properties.Mask.SaveLiteral = (bool)(resources.GetObject("txtPromptText.Properties.Mask.SaveLiteral"));
    txtPromptText.Properties.Mask.ShowPlaceHolders = (bool)(resources.GetObject("txtPromptText.Properties.Mask.ShowPlaceHolders"));
    txtPromptText.Properties.Mask.UseMaskAsDisplayFormat = (bool)(resources.GetObject("txtPromptText.Properties.Mask.UseMaskAsDisplayFormat"));
    txtPromptText.Properties.NullValuePrompt = resources.GetString("txtPromptText.Properties.NullValuePrompt");
    txtPromptText.Properties.NullValuePromptShowForEmptyValue = (bool)(resources.GetObject("txtPromptText.Properties.NullValuePromptShowForEmptyValue"));
    resources.ApplyResources(lblPromptText, "lblPromptText");
    lblPromptText.Name = "lblPromptText";
    AcceptButton = cmdOK;
    resources.ApplyResources(this, "$this");
    Appearance.FontSizeDelta = (int)(resources.GetObject("SingleLineInputBox.Appearance.FontSizeDelta"));
    Appearance.FontStyleDelta = (System.Drawing.FontStyle)(resources.GetObject("SingleLineInputBox.Appearance.FontStyleDelta"));
    Appearance.GradientMode = (System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("SingleLineInputBox.Appearance.GradientMode"));
    Appearance.Image = (System.Drawing.Image)(resources.GetObject("SingleLineInputBox.Appearance.Image"));
    Appearance.Options.UseFont = true;
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    CancelButton = cmdCancel;
    Controls.Add(panelMain);
    Controls.Add(cmdCancel);
    Controls.Add(cmdOK);
    FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "SingleLineInputBox";
    ((System.ComponentModel.ISupportInitialize)panelMain).EndInit();
    panelMain.ResumeLayout(false);
    panelMain.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)txtPromptText.Properties).EndInit();
    ResumeLayout(false);
  }
}
