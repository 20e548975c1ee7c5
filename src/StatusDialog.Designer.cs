using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Belveza.Forms;

public class StatusDialog : DevExpress.XtraEditors.XtraForm
{
  private GroupControl groupControl1;

  private SimpleButton cmdCancel;

  private PanelControl panelProgress;

  private ProgressBarControl pbProgress;

  private PanelControl panelControl2;

  private PanelControl panelSteps;

  private ProgressBarControl pbSteps;

  private LabelControl lblProgressText;

  private LabelControl lblStepText;

  private ActionBase[]? m_actions = null;

  private bool m_cancel = false;

  private ActionBase? m_currentAction = null;

  private int? m_currentIndex = null;

  private IContainer? components = null;

  private System.Windows.Forms.Timer tmrExecute;

  private System.Windows.Forms.Timer tmrRefreshDisplay;

  private System.Windows.Forms.Timer tmrExit;

  private LabelControl lblTimeElapsed;

  private ThreadSafePropertySetter? m_setter = null;

  private System.Threading.Thread? m_mainThread = null;

  private bool m_mainThreadStarted = false;

  public StatusDialog()
  {
    InitializeComponent();
    m_setter = new ThreadSafePropertySetter(this);
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public ActionBase[] Actions
  {
    get
    {
      return m_actions;
    }
    set
    {
      m_actions = value;
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public bool Cancel
  {
    get
    {
      return m_cancel;
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public System.Threading.Thread? MainThread
  {
    get
    {
      return m_mainThread;
    }
    set
    {
      m_mainThread = value;
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public string PromptText
  {
    get
    {
      return groupControl1.Text;
    }
    set
    {
      groupControl1.Text = value;
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public bool ShowProgressDetails
  {
    get
    {
      return panelProgress.Visible;
    }
    set
    {
      panelProgress.Visible = value;
      panelControl2.Visible = value;
    }
  }

  private void tmrExecute_Tick(object? sender, EventArgs e)
  {
    if (!m_cancel)
    {
      if (m_mainThread != null)
      {
        // We're simply calling the thread to do the job...
        if (!m_mainThreadStarted)
        {
          m_mainThread.Start(this);
          m_mainThreadStarted = true;
          return;
        }
        else if (m_mainThread.IsAlive)
        {
          // Don't do anything meanwhile...
          return;
        }

        // Thread finished!
      }
      else
      {
        // We're calling the ActionBase objects

        // Execute the next action, if any...
        if (m_currentAction == null || m_currentAction.Finished)
        {
          int currentIndex = 0;

          if (m_currentIndex.HasValue)
          {
            currentIndex = m_currentIndex.Value + 1;
          }

          m_currentIndex = currentIndex;

          if (currentIndex < m_actions.Length)
          {
            m_currentAction = m_actions[currentIndex];

            // Start it asynchronously (as a thread).
            m_currentAction.ExecuteAsThread();

            // Refresh loop (through timer!)
            tmrRefreshDisplay.Enabled = true;
            return;
          }

          m_currentAction = null;

          // We've finished all actions, set the step progress to "full" too...
          Application.DoEvents();

          pbSteps.EditValue = pbSteps.Properties.Maximum;

          pbSteps.Refresh();
          pbSteps.Invalidate();

          Application.DoEvents();

          // We're finished now...
        }
        else
        {
          // Don't do anything meanwhile...
          return;
        }
      }
    }

    m_cancel = true;
    tmrExecute.Enabled = false;
    cmdCancel.Enabled = false;
    tmrExit.Enabled = true;
    Application.DoEvents();
  }

  private void tmrRefreshDisplay_Tick(object? sender, EventArgs e)
  {
    // Read the actual action progress...
    if (m_currentAction != null)
    {
      if (pbProgress.Visible)
      {
        lblProgressText.Text = m_currentAction.ProgressText;
        pbProgress.Properties.Maximum = m_currentAction.ProgressMax;
        pbProgress.EditValue = m_currentAction.ProgressValue;
      }

      if (pbSteps.Visible)
      {
        lblStepText.Text = m_currentAction.StepText;
        pbSteps.Properties.Maximum = m_actions.Length;
        pbSteps.EditValue = Array.IndexOf(m_actions, m_currentAction);
      }
    }
  }
  public void SetStepInformation(string stepText, int currentStep, int maxSteps)
  {
    Application.DoEvents();
    m_setter.SetCtrlProperty(lblStepText, "Text", stepText);
    m_setter.SetCtrlProperty(pbSteps.Properties, "Maximum", maxSteps);
    m_setter.SetCtrlProperty<object>(pbSteps, "EditValue", currentStep);
  }

  public void SetProgressInformation(string progressText, int currentProgress, int maxProgress)
  {
    Application.DoEvents();
    m_setter.SetCtrlProperty(lblProgressText, "Text", progressText);
    m_setter.SetCtrlProperty(pbProgress.Properties, "Maximum", maxProgress);
    m_setter.SetCtrlProperty<object>(pbProgress, "EditValue", currentProgress);
  }

  private void cmdCancel_Click(object? sender, EventArgs e)
  {
    m_cancel = true;

    if (m_currentAction != null)
    {
      m_currentAction.Cancel = true;
      Enabled = false;

      while (!m_currentAction.Finished)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(10);
      }

      DialogResult = DialogResult.Cancel;
      tmrExit.Enabled = true;
    }
  }

  private void tmrExit_Tick(object? sender, EventArgs e)
  {
    tmrExit.Enabled = false;
    Application.DoEvents();
    Close();
  }

  public static StatusDialog CreateFileDownloadDialog(string[] urls)
  {
    ActionBase[] actions = new ActionBase[urls.Length];
    StatusDialog retVal = new StatusDialog();

    for (int pos = 0; pos < actions.Length; pos++)
    {
      actions[pos] = new FileDownloadAction(urls[pos]);
    }

    retVal.Actions = actions;
    retVal.Text = "File download";
    retVal.PromptText = "File download progress";

    return retVal;
  }

  protected override void OnClosing(CancelEventArgs e)
  {
    base.OnClosing(e);

    if (!m_cancel)
    {
      e.Cancel = true;
      cmdCancel_Click(cmdCancel, new EventArgs());
    }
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
    components = new System.ComponentModel.Container();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusDialog));
    groupControl1 = new DevExpress.XtraEditors.GroupControl();
    lblTimeElapsed = new DevExpress.XtraEditors.LabelControl();
    panelProgress = new DevExpress.XtraEditors.PanelControl();
    lblProgressText = new DevExpress.XtraEditors.LabelControl();
    pbProgress = new DevExpress.XtraEditors.ProgressBarControl();
    panelControl2 = new DevExpress.XtraEditors.PanelControl();
    panelSteps = new DevExpress.XtraEditors.PanelControl();
    lblStepText = new DevExpress.XtraEditors.LabelControl();
    pbSteps = new DevExpress.XtraEditors.ProgressBarControl();
    cmdCancel = new DevExpress.XtraEditors.SimpleButton();
    tmrExecute = new System.Windows.Forms.Timer(components);
    tmrRefreshDisplay = new System.Windows.Forms.Timer(components);
    tmrExit = new System.Windows.Forms.Timer(components);
    ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
    groupControl1.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)panelProgress).BeginInit();
    panelProgress.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)pbProgress.Properties).BeginInit();
    ((System.ComponentModel.ISupportInitialize)panelControl2).BeginInit();
    ((System.ComponentModel.ISupportInitialize)panelSteps).BeginInit();
    panelSteps.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)pbSteps.Properties).BeginInit();
    SuspendLayout();
    groupControl1.Controls.Add(lblTimeElapsed);
    groupControl1.Controls.Add(panelProgress);
    groupControl1.Controls.Add(panelControl2);
    groupControl1.Controls.Add(panelSteps);
    groupControl1.Controls.Add(cmdCancel);
    resources.ApplyResources(groupControl1, "groupControl1");
    groupControl1.Name = "groupControl1";
    resources.ApplyResources(lblTimeElapsed, "lblTimeElapsed");
    lblTimeElapsed.Name = "lblTimeElapsed";
    panelProgress.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
    panelProgress.Controls.Add(lblProgressText);
    panelProgress.Controls.Add(pbProgress);
    resources.ApplyResources(panelProgress, "panelProgress");
    panelProgress.Name = "panelProgress";
    resources.ApplyResources(lblProgressText, "lblProgressText");
    lblProgressText.Name = "lblProgressText";
    resources.ApplyResources(pbProgress, "pbProgress");
    pbProgress.Name = "pbProgress";
    panelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
    resources.ApplyResources(panelControl2, "panelControl2");
    panelControl2.Name = "panelControl2";
    panelSteps.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
    panelSteps.Controls.Add(lblStepText);
    panelSteps.Controls.Add(pbSteps);
    resources.ApplyResources(panelSteps, "panelSteps");
    panelSteps.Name = "panelSteps";
    resources.ApplyResources(lblStepText, "lblStepText");
    lblStepText.Name = "lblStepText";
    resources.ApplyResources(pbSteps, "pbSteps");
    pbSteps.Name = "pbSteps";
    cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    resources.ApplyResources(cmdCancel, "cmdCancel");
    cmdCancel.Name = "cmdCancel";
    cmdCancel.Click += new System.EventHandler(cmdCancel_Click);
    tmrExecute.Enabled = true;
    tmrExecute.Tick += new System.EventHandler(tmrExecute_Tick);
    tmrRefreshDisplay.Interval = 50;
    tmrRefreshDisplay.Tick += new System.EventHandler(tmrRefreshDisplay_Tick);
    tmrExit.Interval = 2000;
    tmrExit.Tick += new System.EventHandler(tmrExit_Tick);
    AcceptButton = cmdCancel;
    resources.ApplyResources(this, "$this");
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    CancelButton = cmdCancel;
    Controls.Add(groupControl1);
    FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "StatusDialog";
    ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
    groupControl1.ResumeLayout(false);
    groupControl1.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)panelProgress).EndInit();
    panelProgress.ResumeLayout(false);
    panelProgress.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)pbProgress.Properties).EndInit();
    ((System.ComponentModel.ISupportInitialize)panelControl2).EndInit();
    ((System.ComponentModel.ISupportInitialize)panelSteps).EndInit();
    panelSteps.ResumeLayout(false);
    panelSteps.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)pbSteps.Properties).EndInit();
    ResumeLayout(false);
  }
}
