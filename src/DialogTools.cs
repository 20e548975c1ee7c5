/*
 * Gathers the static UI and Windows helpers of a forms library and exposes a subset to COM through
 * IDialogTools, whose explicit members forward to the static methods. The static constructor runs
 * once per AppDomain: it publishes the type to FormsGlobals and installs an assembly resolver that
 * reads an XML list of assembly files. SaveFormPosition, HasFormPosition and RestoreFormPosition
 * share one per-form registry key under HKEY_CURRENT_USER, built by getSettingRegKey, and
 * DeleteFormPositions clears the parent of all such keys. BringToFront and SetTopMost change a
 * window's z-order through WindowUtils, and BringToFront falls back to the shared TopMostFlag. The
 * remaining members show modal prompts and message boxes, print images, capture windows, look up
 * COM server paths in the registry and set DPI awareness.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Belveza.Forms.Attributes;

using DevExpress.XtraEditors;
using System.Xml;
using System.Runtime.Versioning;

using Microsoft.VisualStudio.Shell.Interop;

namespace Belveza.Forms
{
	/// <summary>
	/// Class containing dialog business tools
	/// </summary>
    [Guid("EB8D1C2B-B914-4860-AF51-E3C9A30FC562")]
    [ComVisible(true)]
    [ProgId("Belveza.Forms.DialogTools")]
    [ComDefaultInterface(typeof(IDialogTools))]
    public class DialogTools : IDialogTools
    {
        /// <summary>
        /// Reads one capability of a GDI device context; GetScalingFactor calls it with the two
        /// DeviceCap indices below.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Indices for GetDeviceCaps: VERTRES gives the vertical resolution as the process sees it,
        /// DESKTOPVERTRES the desktop's real one, and their ratio is the display scaling.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }
        /// <summary>
        /// Declares the process DPI-aware so Windows stops bitmap-scaling its windows; only
        /// SetDPIAwareFlag calls it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// A public parameterless constructor lets COM clients create instances through the ProgId;
        /// the instance members hold no state of their own.
        /// </summary>
        public DialogTools()
		{
		}

        /// <summary>
        /// Only the z-order band changes: SWP_NOMOVE and SWP_NOSIZE make SetWindowPos ignore the
        /// zero position and size arguments.
        /// </summary>
        public static void SetTopMost(IntPtr windowHandle,bool topMost)
        {
            if (topMost)
                WindowUtils.SetWindowPos(windowHandle, (int)WindowUtils.SetPos.HWND_TOPMOST, 0, 0, 0, 0, (int)(WindowUtils.SetPos.SWP_NOMOVE | WindowUtils.SetPos.SWP_NOSIZE));
            else
                WindowUtils.SetWindowPos(windowHandle, (int)WindowUtils.SetPos.HWND_NOTOPMOST, 0, 0, 0, 0, (int)(WindowUtils.SetPos.SWP_NOMOVE | WindowUtils.SetPos.SWP_NOSIZE));
        }

        /// <summary>
        /// Default used by BringToFront when its keepTopMost argument is null; being static, it
        /// applies to the whole process.
        /// </summary>
        public static bool TopMostFlag
        {
            get;
            set;
        }
        /// <summary>
        /// Runs before the class is first used, so the resolver is hooked before any helper runs,
        /// and it stays attached for the life of the AppDomain.
        /// </summary>
        static DialogTools()
		{
            FormsGlobals.DialogToolsClass = typeof(DialogTools);
           
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }
        /// <summary>
        /// Answers assembly loads the runtime could not satisfy by finding the requested name in
        /// assemblies.xml and loading the listed file. Returns null, letting the load fail as
        /// usual, when the file is absent or no item matches.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly result = null;

            // Serializer assembly probes get null at once, so the XML file is not read for them.
            if (args.Name.Contains("XmlSerializers")) return null;

            // The path is taken relative to this assembly's folder: a DLL in C:\App\Bin gives
            // C:\App\Bin\..\Assemblies\assemblies.xml, and assembliesDir is that path without the
            // file name.
            string formsConfigFilepath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "..\\Assemblies\\assemblies.xml");

            string assembliesDir = Path.GetDirectoryName(formsConfigFilepath);


            if (File.Exists(formsConfigFilepath))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(formsConfigFilepath);

                // Expects configuration/assemblyitems/assemblyitem elements, each with
                // assemblyname and filename children; if assemblyitems is missing, SelectNodes
                // runs on null and throws.
                XmlNodeList xmlNodes = doc.SelectSingleNode("configuration/assemblyitems").SelectNodes("assemblyitem");

                foreach (XmlNode assemblyItem in xmlNodes)
                {
                    // The match is exact and case-sensitive against the full display name the
                    // runtime passes, including version, culture and public key token; the loop
                    // does not stop, so a later matching item is also loaded and replaces the
                    // result.
                    if (assemblyItem.SelectSingleNode("assemblyname").InnerText == args.Name)
                    {
                        string assemblyFilepath = Path.Combine(assembliesDir, assemblyItem.SelectSingleNode("filename").InnerText);
                        result = Assembly.LoadFrom(assemblyFilepath);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Read afresh on every access, so it follows changes to the current thread's culture.
        /// </summary>
        public static DateTimeFormatInfo LocalDateFormat { get { return CultureInfo.CurrentCulture.DateTimeFormat; } }

        /// <summary>
        /// Gives a grid a right-click popup menu with one Excel export item. A BarManager is
        /// needed: it first scans the form's private components container, lets a barManager1 field
        /// override that, and creates a new manager only if neither yields one. ctl must already
        /// sit on a form, because the form from FindForm is used directly.
        /// </summary>
        public static void AttachGridControlContextMenu(DevExpress.XtraGrid.GridControl ctl)
        {
            DevExpress.XtraBars.PopupMenu pm = new DevExpress.XtraBars.PopupMenu();
            DevExpress.XtraBars.BarManager manager = null;
            Form f = ctl.FindForm();
            IContainer components = null;
            // Reflection reads the designer-generated private components field; forms without that
            // field skip the scan.
            FieldInfo info = f.GetType().GetField("components", BindingFlags.NonPublic | BindingFlags.Instance);
            if (info != null)
            {
                components = (IContainer)info.GetValue(f);
                if (components != null)
                {
                    foreach (IComponent component in components.Components)
                    {
                        if (component is DevExpress.XtraBars.BarManager)
                        {
                            manager = (DevExpress.XtraBars.BarManager)component;
                            break;
                        }
                    }
                }
            }
            // Checked after the scan, so a BarManager in barManager1 takes precedence over one
            // found in components.
            info = f.GetType().GetField("barManager1", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (info != null)
            {
                object o = info.GetValue(f);
                if (o is DevExpress.XtraBars.BarManager)
                {
                    manager = (DevExpress.XtraBars.BarManager)o;
                }
            }

            

            // With a components container the new manager is registered there and so disposed with
            // the form; otherwise it is tied to the form through its Form property.
            if (manager == null)
            {
                if (components != null)
                    manager = new DevExpress.XtraBars.BarManager(components);
                else
                    manager = new DevExpress.XtraBars.BarManager() { Form = f };
                if (components != null) components.Add(manager, "barManager1");
            }

            pm.Manager = manager;

            // The click handler dispatches on the Tag, not the caption, so the caption can come
            // from localized resources.
            pm.AddItem(new DevExpress.XtraBars.BarButtonItem(manager, Properties.Resources.GridControl_PM_ExportExcel)
                    {
                        Tag = "excel"
                    }
                    );

            // Hooks the click handler to every button in the menu; each click picks its action
            // from the item's string Tag.
            foreach (DevExpress.XtraBars.BarItemLink barItemLink1 in pm.ItemLinks)
            {
                if (barItemLink1.Item is DevExpress.XtraBars.BarButtonItem)
                {
                    ((DevExpress.XtraBars.BarButtonItem)barItemLink1.Item).ItemClick += new DevExpress.XtraBars.ItemClickEventHandler((sender, e) =>
                    {
                        DevExpress.XtraBars.BarButtonItem bbi = (DevExpress.XtraBars.BarButtonItem)e.Item;

                        if (bbi.Tag is string)
                        {

                            string tag = (string)bbi.Tag;

                            switch (tag)
                            {
                                case "excel":
                                    using (SaveFileDialog sfd = new SaveFileDialog())
                                    {
                                        sfd.FileName = "Export.xlsx";
                                        sfd.Filter = "Excel files (*.xls;*.xlsx)|*.xls;*.xlsx";
                                        if (sfd.ShowDialog() == DialogResult.OK)
                                        {
                                            string extension = Path.GetExtension(sfd.FileName);

                                            // Only an exact ".xls" selects the older format; any
                                            // other extension, including ".XLS" or one the user
                                            // typed, exports as xlsx.
                                            if (extension.CompareTo(".xls") == 0)
                                                ctl.ExportToXls(sfd.FileName);
                                            else
                                                ctl.ExportToXlsx(sfd.FileName);
                                        }
                                    }
                                    break;
                            }
                        }
                    });
                }
            }


            // The menu opens on release of a single right click, at the mouse point converted from
            // grid client coordinates to screen coordinates.
            ctl.MouseUp += new System.Windows.Forms.MouseEventHandler((sender, e) =>
                {
                
            if (e.Button == MouseButtons.Right)
				{
					if (e.Clicks == 1)
					{
						DevExpress.XtraGrid.GridControl grid = (DevExpress.XtraGrid.GridControl)sender;

						Point p = new Point(e.X, e.Y);
						p = grid.PointToScreen(p);

                        pm.ShowPopup(p);

					}
				}

                });
        }

        /// <summary>
        /// A Form is a Control, so capturing a form is the same as capturing its window.
        /// </summary>
        public static System.Drawing.Image CaptureForm(Form form)
        {
            return CaptureControl((Control)form);
        }
        /// <summary>
        /// Reading Handle creates the control's window if it does not have one yet.
        /// </summary>
        public static System.Drawing.Image CaptureControl(System.Windows.Forms.Control ctl)
        {
            ScreenCapture sc = new ScreenCapture();
            return sc.CaptureWindow(ctl.Handle);
        }

        /// <summary>
        /// Finds the server file registered for a COM ProgId. It reads the CLSID from
        /// HKCR\progId\CLSID, then tries LocalServer32 before InprocServer32, first in the native
        /// CLSID tree and, in a 64-bit process, also under Wow6432Node. is32BIT starts as the
        /// bitness of this process and becomes true when the hit came from Wow6432Node. Returns an
        /// empty string when nothing is found.
        /// </summary>
        public static string GetActiveXServerPath(string progId, ref bool is32BIT)
        {
            Microsoft.Win32.RegistryKey rkClassesRoot = null;
            Microsoft.Win32.RegistryKey rk = null;

            bool check64 = false;
            
            // A pointer size of 8 means a 64-bit process; only then is the 32-bit registry view
            // searched as well.
            if(IntPtr.Size == 8)
            {
                is32BIT = false;
                check64 = true;
            }
            else
            {
                is32BIT = true;
            }

            string execPath = string.Empty;

            for(int ik = 0;ik < 1;ik++)
            {
                if (ik == 0)
                    rkClassesRoot = Microsoft.Win32.Registry.ClassesRoot;
                else
                    rkClassesRoot = Microsoft.Win32.Registry.ClassesRoot;

                string keyName = string.Format("{0}\\CLSID", progId);

                rk = rkClassesRoot.OpenSubKey(keyName, false);

                if (rk != null)
                {
                    break;
                }
            }
            
            if (rk != null)
            {
                // The key's default value holds the CLSID string; it is empty if unset.
                string clsid = (string)rk.GetValue("", "");
                
                string[] subKeyList = new string[] { "LocalServer32", "InprocServer32" };
                rk.Close();

                List<string> partialPaths = new List<string>();
                partialPaths.Add(string.Empty);
                if(check64)
                {
                    partialPaths.Add(@"Wow6432Node\");
                }
                

                foreach(string partialPath in partialPaths)
                {
                    bool found = false;

                    for (int ik = 0; ik < subKeyList.Length; ik++)
                    {
                        // For example, the prefix Wow6432Node\ and the InprocServer32 subkey give
                        // Wow6432Node\CLSID\{clsid}\InprocServer32.
                        string keyName = string.Format(partialPath + "CLSID\\{0}\\{1}", clsid, subKeyList[ik]);

                        rk = rkClassesRoot.OpenSubKey(keyName, false);

                        if (rk != null)
                        {
                            execPath = (string)rk.GetValue("", "");
                            rk.Close();

                            // Strips command-line decoration: keep text after the first quote, cut
                            // at the next quote, then cut before any slash switch.
                            // "\"C:\App\srv.exe\" /automation" becomes C:\App\srv.exe; unquoted
                            // "C:\App\srv.exe /automation" becomes "C:\App\srv.exe " and is then
                            // trimmed.
                            if (execPath.IndexOf("\"") != -1)
                                execPath = execPath.Substring(execPath.IndexOf("\"") + 1);
                            if (execPath.IndexOf("\"") != -1)
                                execPath = execPath.Substring(0, execPath.IndexOf("\""));
                            if (execPath.IndexOf("/") != -1)
                                execPath = execPath.Substring(0, execPath.IndexOf("/"));


                            execPath = execPath.Trim();

                            // An empty value leaves found false, so the next subkey and then the
                            // next view are tried.
                            if (!string.IsNullOrEmpty(execPath))
                            {
                                found = true;

                                
                                // A non-empty prefix means the entry came from Wow6432Node, which
                                // holds 32-bit registrations.
                                if (!string.IsNullOrEmpty(partialPath))
                                {
                                    is32BIT = true;
                                }
                                
                            }
                        }

                        if(found)
                        {
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

            }


            return execPath;
        }

        /// <summary>
        /// Leaves the topmost decision to TopMostFlag.
        /// </summary>
        public static void BringToFront(IntPtr windowHandle)
        {
            BringToFront(windowHandle, null);
        }
        /// <summary>
        /// Forces a window to the foreground. The system foreground lock timeout is zeroed first so
        /// SetForegroundWindow is not refused, the window is made topmost and raised, and the saved
        /// timeout is written back last; doing these out of order lets the call be blocked or
        /// leaves the timeout at zero.
        /// </summary>
        public static void BringToFront(IntPtr windowHandle, bool? keepTopMost)
        {
            if(keepTopMost == null)
            {
                keepTopMost = TopMostFlag;
            }

            UInt32 ignore = 0;
            // Saves the current timeout into ignore so it can be restored at the end.
            WindowUtils.SystemParametersInfo2((uint)WindowUtils.Spi.SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref ignore, 0);

            // SPIF_UPDATEINIFILE writes the setting to the user profile, so both the zeroing and
            // the restore are persisted, not only held in memory.
            WindowUtils.SystemParametersInfo((uint)WindowUtils.Spi.SPI_SETFOREGROUNDLOCKTIMEOUT, 0, (uint)0, (uint)WindowUtils.Spif.SPIF_UPDATEINIFILE);

            WindowUtils.SetWindowPos(windowHandle, (int)WindowUtils.SetPos.HWND_TOPMOST, 0, 0, 0, 0, (int)(WindowUtils.SetPos.SWP_NOMOVE | WindowUtils.SetPos.SWP_NOSIZE));
            WindowUtils.BringWindowToTop(windowHandle);
            WindowUtils.SetForegroundWindow(windowHandle);

            // Without keepTopMost the window returns to the normal band but stays at the top of
            // it.
            if(!keepTopMost.Value)
            WindowUtils.SetWindowPos(windowHandle, (int)WindowUtils.SetPos.HWND_NOTOPMOST, 0, 0, 0, 0, (int)(WindowUtils.SetPos.SWP_NOMOVE | WindowUtils.SetPos.SWP_NOSIZE));



            WindowUtils.SystemParametersInfo((uint)WindowUtils.Spi.SPI_SETFOREGROUNDLOCKTIMEOUT, 0, ignore, (uint)WindowUtils.Spif.SPIF_UPDATEINIFILE);
        }

        /// <summary>
        /// Bitwise flag test for any enum: true when every bit of value is set in variable.
        /// Example: variable Read|Write = 3, value Write = 2 gives 3 &amp; 2 = 2, so true; a value
        /// of 0 always gives true. Throws for enums of different types, and a negative underlying
        /// value makes Convert.ToUInt64 throw OverflowException.
        /// </summary>
        public static bool HasFlag(Enum variable, Enum value)
        {
            // check if from the same type.
            if (variable.GetType() != value.GetType())
            {
                throw new ArgumentException("The checked flag is not from the same type as the checked variable.");
            }

            Convert.ToUInt64(value);

            ulong num = Convert.ToUInt64(value);
            ulong num2 = Convert.ToUInt64(variable);

            return (num2 & num) == num;
        }

        /// <summary>
        /// Prints one image scaled to fit the margin box with its aspect ratio kept, centred on the
        /// sheet, with orientation taken from the image's shape. Cancelling the printer dialog
        /// prints nothing.
        /// </summary>
        public static void PrintImage(Image img, bool showPrinterDialog)
        {
            System.Drawing.Printing.PrintDocument pdoc = new System.Drawing.Printing.PrintDocument();

            if (showPrinterDialog)
            {
                using (PrintDialog pd = new PrintDialog())
                {
                    pd.Document = pdoc;

                    if (pd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                }
            }


            pdoc.PrintPage += new PrintPageEventHandler((sender, e) =>
            {
                Rectangle imgRect = e.MarginBounds;
                // A wider image than the box keeps the box width and shrinks the height. Example:
                // box 650x900, image 2000x1000; 2.0 > 0.72, so height = 1000/2000*650 = 325,
                // giving 650x325.
                if ((double)img.Width / (double)img.Height > (double)imgRect.Width / (double)imgRect.Height)
                    imgRect.Height = (int)((double)img.Height / (double)img.Width * (double)imgRect.Width);
                else
                    imgRect.Width = (int)((double)img.Width / (double)img.Height * (double)imgRect.Height);

                // Centring uses the paper size, turned with the page, rather than the margin box,
                // so the image sits in the middle of the whole sheet.
                var page = ((PrintDocument)sender).DefaultPageSettings;
                // Example: portrait paper 850x1100 in hundredths of an inch and a 650x325 image
                // give Y = (1100-325)/2 = 387 and X = (850-650)/2 = 100.
                imgRect.Y = ((page.Landscape ? page.PaperSize.Width : page.PaperSize.Height) - imgRect.Height) / 2;
                imgRect.X = ((page.Landscape ? page.PaperSize.Height : page.PaperSize.Width) - imgRect.Width) / 2;
                
                e.Graphics.DrawImage(img, imgRect);
            });

            // Set after the dialog, so the image's shape overrides any orientation chosen there,
            // and before Print so PrintPage sees it.
            pdoc.DefaultPageSettings.Landscape = img.Width > img.Height;
            pdoc.Print();
        }
        /// <summary>
        /// COM-facing overload for an OLE picture: it is converted on each page and drawn unscaled
        /// at (20, 20) in page units, without fitting or orientation change.
        /// </summary>
        public void PrintImage(stdole.StdPicture picture, bool showPrinterDialog)
        {
            System.Drawing.Printing.PrintDocument pdoc = new System.Drawing.Printing.PrintDocument();

            if (showPrinterDialog)
            {
                using (PrintDialog pd = new PrintDialog())
                {
                    pd.Document = pdoc;

                    if (pd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                }
            }


            pdoc.PrintPage += new PrintPageEventHandler((sender, e) =>
            {
                // The converted image is disposed right after drawing; the picture passed in stays
                // with the caller.
                using (Image img = OleImageConverter.IPictureToImage(picture))
                {
                    e.Graphics.DrawImage(img, new System.Drawing.Point(20, 20));
                }
            });

            pdoc.Print();
        }

        /// <summary>
        /// On cancel it returns false and leaves userName and password untouched; a null or empty
        /// caption keeps the dialog's own title.
        /// </summary>
        public static bool PromptCredentials(string caption, ref string userName, ref string password)
        {
            bool result = false;

            using (LoginDialog ld = new LoginDialog())
            {
                if (!string.IsNullOrEmpty(caption))
                    ld.Text = caption;
                ld.UserName = userName;
                ld.Password = password;

                if (ld.ShowDialog() == DialogResult.OK)
                {
                    result = true;
                    userName = ld.UserName;
                    password = ld.Password;
                }
            }
            return result;
        }
        /// <summary>
        /// Masks input with the system password character. A ButtonEdit also gets a Redo-style
        /// button tagged passwordClear, handled by Properties_ButtonPressed; each call adds another
        /// button and subscribes the handler again.
        /// </summary>
        public static void MakePasswordEdit(DevExpress.XtraEditors.TextEdit te)
        {
            te.Properties.PasswordChar = '*';
            te.Properties.UseSystemPasswordChar = true;
            if (te is DevExpress.XtraEditors.ButtonEdit)
            {
                DevExpress.XtraEditors.ButtonEdit be = (DevExpress.XtraEditors.ButtonEdit)te;
                be.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton() { Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Redo, Tag = "passwordClear" });
                be.Properties.ButtonPressed += Properties_ButtonPressed;
            }

        }

        /// <summary>
        /// Acts only on the passwordClear tag, so other buttons on the same editor are ignored
        /// here; it puts the editor's plain text on the clipboard and shows it in a message box. An
        /// empty editor makes Clipboard.SetText throw.
        /// </summary>
        static void Properties_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            if(e.Button != null)
            {
                DevExpress.XtraEditors.ButtonEdit be = sender as DevExpress.XtraEditors.ButtonEdit;

                if ("passwordClear".Equals(e.Button.Tag))
                {
                    System.Windows.Forms.Clipboard.SetText(be.Text);
                    DevExpress.XtraEditors.XtraMessageBox.Show(string.Format("Password has been sent to the clipboard:\r\n{0}",be.Text));
                }
            }
        }

        /// <summary>
        /// Uses the multiline dialog with no prompt, owner or size override.
        /// </summary>
        public static bool PromptInput(string caption, ref string text)
        {
            return PromptInput(caption, string.Empty, true, ref text);
        }
        /// <summary>
        /// Chooses the dialog class: richtext wins over multiline, else a single-line box. A
        /// negative width or height with a Form owner is an offset from the owner's size, so width
        /// -100 with an 800-wide owner gives 700; without a Form owner the value is assigned
        /// unchanged. text changes only on OK.
        /// </summary>
        public static bool PromptInput(string caption, string prompt, bool multiline, ref string text, bool richtext = false,System.Windows.Forms.IWin32Window owner = null, int? width = null, int? height = null,System.Drawing.Font inputFont = null)
        {
            bool result = false;

            Type dialogType = (richtext ? typeof(RichInputBox) : (multiline ? typeof(InputBox):typeof(SingleLineInputBox)));

            using (InputBoxBase dialog = (InputBoxBase)Activator.CreateInstance(dialogType))
            {

                dialog.InputText = text;
                dialog.PromptText = prompt;
                // Only string.Empty keeps the dialog's default title; a null caption is assigned
                // as is.
                if (caption != string.Empty) dialog.Text = caption;

                DialogResult dr;

                    if (width != null)
                    {
                        if (width.Value < 0 && owner is System.Windows.Forms.Form)
                        {
                            System.Windows.Forms.Form outerForm = (System.Windows.Forms.Form)owner;

                            width = outerForm.Width + width.Value;
                            dialog.Width = width.Value;
                        }
                        else
                        {
                            dialog.Width = width.Value;
                        }
                    }
                    if (height != null)
                    {
                    if (height.Value < 0 && owner is System.Windows.Forms.Form)
                    {
                        System.Windows.Forms.Form outerForm = (System.Windows.Forms.Form)owner;

                        height = outerForm.Height + height.Value;
                        dialog.Height = height.Value;
                    }
                    else
                    {
                        dialog.Height = height.Value;
                    }
                    }

                    dialog.InputFont = inputFont;


                

                // With an owner the dialog is modal to that window; otherwise WinForms picks the
                // active window.
                if (owner != null)
                    dr = dialog.ShowDialog(owner);
                else
                    dr = dialog.ShowDialog();

                if (dr == DialogResult.OK)
                {
                    result = true;
                    text = dialog.InputText;
                }
                else
                    result = false;
            }

            return result;
        }

        public static int PromptOptions(string caption, string[] options, int width, int height)
        {
            return PromptOptions(caption, options, width, height, -1);
        }
        /// <summary>
        /// Shows a radio-button choice and returns the selected index on OK or -1 on cancel.
        /// Passing -1 for width, height or the default index keeps the dialog's own value; the
        /// caption is used for both title and prompt.
        /// </summary>
        public static int PromptOptions(string caption, string[] options, int width, int height, int defaultOptionIndex)
        {
            using (RadioButtonDialog dialog = OptionDialog.CreateRadioButtonDialog(options, caption, caption))
            {
                int i = -1;

                if (width != -1) dialog.Width = width;
                if (height != -1) dialog.Height = height;
                if (defaultOptionIndex != -1) dialog.SelectedOptionIndex = defaultOptionIndex;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    i = dialog.SelectedOptionIndex;
                }
                return i;
            }
        }
        /// <summary>
        /// GetEntryAssembly returns null when managed code is started from unmanaged code such as a
        /// COM client, so this assembly is used instead.
        /// </summary>
        static private Assembly getMyAssembly()
        {
            Assembly myAssembly = Assembly.GetEntryAssembly();
            if (myAssembly == null)
                myAssembly = Assembly.GetExecutingAssembly();
            return myAssembly;
        }

        /// <summary>
        /// Builds HKCU\SOFTWARE\Company\Product\Forms\FormName from the assembly's company and
        /// product attributes and the form's Name. createKey true creates any missing keys and
        /// opens them writable; false opens read-only and returns null if the key is absent. A
        /// missing company or product attribute makes the [0] index throw.
        /// </summary>
        static Microsoft.Win32.RegistryKey getSettingRegKey(System.Windows.Forms.Form form, bool createKey = true)
        {
            Microsoft.Win32.RegistryKey rk = null;

            Assembly myAssembly = getMyAssembly();
             AssemblyName myAssemblyName = myAssembly.GetName();
             Version myVersion = myAssemblyName.Version;
             object[] myCompanyAttributes = myAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
             object[] myProductAttributes = myAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);

             string productKey = string.Format("SOFTWARE\\{0}\\{1}\\Forms\\{2}", ((AssemblyCompanyAttribute)myCompanyAttributes[0]).Company, ((AssemblyProductAttribute)myProductAttributes[0]).Product, form.Name);
             
               
            if (createKey)
                rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(productKey);
            else
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productKey);


            return rk;

        }

        public static bool DeleteFormPositions()
        {
            return DeleteFormPositions(null);
        }
        /// <summary>
        /// Deletes the whole Forms subtree under the product key, clearing every saved form
        /// position at once. Returns false only when opening or deleting throws; a missing product
        /// key still counts as success. The attribute lookup sits outside the try, so missing
        /// attributes throw to the caller.
        /// </summary>
        public static bool DeleteFormPositions(Assembly ass)
        {
            bool result = true;

            if (ass == null)
            {
                ass = getMyAssembly();
                
            }

            object[] myCompanyAttributes = ass.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
            object[] myProductAttributes = ass.GetCustomAttributes(typeof(AssemblyProductAttribute), true);

            string productKey = string.Format("SOFTWARE\\{0}\\{1}", ((AssemblyCompanyAttribute)myCompanyAttributes[0]).Company, ((AssemblyProductAttribute)myProductAttributes[0]).Product);

            try
            {

                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productKey, true);

                if(rk != null)
                {
                    // Passing false means an absent Forms key is not an error.
                    rk.DeleteSubKeyTree("Forms", false);
                    rk.Dispose();
                }
            }
            catch (Exception ex)
            {
                result = false;
            }

            return result;

        }


        /// <summary>
        /// True as soon as the form's key exists, even if it holds no values yet.
        /// </summary>
        public static bool HasFormPosition(Form form)
        {
            Microsoft.Win32.RegistryKey rk = getSettingRegKey(form, false);
            if (rk != null)
            {
                rk.Dispose();
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Reapplies bounds and window state saved by SaveFormPosition, fitted to the working area
        /// of the screen showing the form; without a key it does nothing. A missing value falls
        /// back to the form's current one, but a value of another type makes the cast throw and
        /// leaves that field at 0.
        /// </summary>
        public static void RestoreFormPosition(Form form)
		{
			 using (Microsoft.Win32.RegistryKey rk = getSettingRegKey(form, false))
			 {
				if (rk == null)
					return;
				

                Screen s = Screen.FromControl(form);
                if(s == null)
                {
                    s = Screen.PrimaryScreen;
                }
				Rectangle screenRec = s.WorkingArea;

                int top = 0, left = 0;
                int h = 0, w = 0;

                try
                {
                    left = (int)rk.GetValue("X",form.Location.X);
                }
                catch (Exception ex) { }

                try
                {
                    top = (int)rk.GetValue("Y", form.Location.Y);
                }
                catch (Exception ex) { }
                try
                {
                    h = (int)rk.GetValue("Height", form.Height);
                }
                catch (Exception ex) { }
                try
                {
                    w = (int)rk.GetValue("Width", form.Width);
                }
                catch (Exception ex) { }

                // Coordinates past the working area's right or bottom edge restart at its left or
                // top edge.
                if (left > screenRec.Right) left = screenRec.Left;
                if (top > screenRec.Bottom) top = screenRec.Top;

                // Clips the right and bottom edges: with a 1920x1040 working area at 0,0, left
                // 1500 and width 800 give width 420.
                if (left + w > screenRec.Right) w = screenRec.Right - left;
                if (top + h > screenRec.Bottom) h = screenRec.Bottom - top;

                // Moves the window back only when it lies entirely left of or above the area: left
                // -900 with width 800 ends at -100, so left becomes 0; left -300 would stay.
                if (left < screenRec.Left && left + w < screenRec.Left) left = screenRec.Left;
                if (top < screenRec.Top && top + h < screenRec.Top) top = screenRec.Top;

                
                form.Location = new Point(left, top);
                form.Size = new Size(w, h);

                // State is applied after location and size, so the normal bounds are set first and
                // a Maximized state then takes over; Enum.TryParse also accepts numeric strings.
                object wscObj = rk.GetValue("State");
                if(wscObj != null)
                {
                    FormWindowState wscEnum = FormWindowState.Normal;
                    if(Enum.TryParse((string)wscObj,out wscEnum))
                    {
                        form.WindowState = wscEnum;

                    }
                    
                }
				

			}

            
        }

        /// <summary>
        /// Puts newControl in oldControl's place in the same parent, keeping dock style, tab index
        /// and child index; location and size carry over only when undocked. Returns the removed
        /// control without disposing it, and throws ArgumentException when oldControl has no
        /// parent.
        /// </summary>
        public static Control ReplaceControl(Control oldControl, Control newControl)
        {
            if(oldControl.Parent != null)
            {
                Point oldLocation = oldControl.Location;
                Size oldSize = oldControl.Size;
                
                Control parentCtl = oldControl.Parent;
                int oldTabIndex = oldControl.TabIndex;
                int oldControlIndex = oldControl.Parent.Controls.GetChildIndex(oldControl);

                parentCtl.Controls.Remove(oldControl);
                parentCtl.Controls.Add(newControl);

                newControl.Dock = oldControl.Dock;

                if(newControl.Dock == DockStyle.None)
                {
                    newControl.Location = oldLocation;
                    newControl.Size = oldSize;
                }

                newControl.TabIndex = oldTabIndex;
                // Add appends the new control at the end of the collection, which changes z-order
                // and docking order, so the old index is restored.
                parentCtl.Controls.SetChildIndex(newControl, oldControlIndex);


                
            }
            else
            {
                throw new ArgumentException("Parent control if old control is empty");
            }
            return oldControl;
        }
        /// <summary>
        /// Builds a tab control with one closable page per caption, selects the first page and,
        /// when a parent is given, docks it to fill that parent. An empty caption array yields a
        /// control with no pages and no selection.
        /// </summary>
        public static void CreateTabControl(string[] tabCaptions, Control parentControl = null)
        {
            DevExpress.XtraTab.XtraTabControl tc = new DevExpress.XtraTab.XtraTabControl();
            DevExpress.XtraTab.XtraTabPage defaultTabPage = null;

            for (int ik = 0; ik < tabCaptions.Length; ik++)
            {
                DevExpress.XtraTab.XtraTabPage tp = new DevExpress.XtraTab.XtraTabPage();
                tp.Text = tabCaptions[ik];
                tc.TabPages.Add(tp);
                if (defaultTabPage == null) defaultTabPage = tp;

                tp.ShowCloseButton = DevExpress.Utils.DefaultBoolean.True;
            }

            tc.ClosePageButtonShowMode = DevExpress.XtraTab.ClosePageButtonShowMode.InAllTabPagesAndTabControlHeader;
            if (defaultTabPage != null) tc.SelectedTabPage = defaultTabPage;

            if(parentControl != null)
            {
                parentControl.Controls.Add(tc);
                tc.Dock = DockStyle.Fill;
            }

            // Removes the page whose close button was pressed.
            tc.CloseButtonClick += new EventHandler((sender, e) =>
                {
                    tc.TabPages.Remove((DevExpress.XtraTab.XtraTabPage)((DevExpress.XtraTab.ViewInfo.ClosePageButtonEventArgs)e).Page);
                });

        }
		/// <summary>
		/// Stores location, size and window state of a visible, named form; hidden or unnamed forms
		/// are skipped because the key path ends in form.Name. A minimized state is not written, so
		/// the previously stored state is kept and restore never reopens a form minimized.
		/// </summary>
		public static void SaveFormPosition(System.Windows.Forms.Form form)
		{
			if (!form.Visible || string.IsNullOrEmpty(form.Name)) return;

			using (Microsoft.Win32.RegistryKey rk = getSettingRegKey(form, true))
			{
			    rk.SetValue("X", form.Location.X);
				rk.SetValue("Y", form.Location.Y);
				rk.SetValue("Width", form.Size.Width);
				rk.SetValue("Height", form.Size.Height);

                if (form.WindowState != FormWindowState.Minimized)
                {
                    rk.SetValue("State", form.WindowState.ToString());
                }
			}
		}

        /// <summary>
        /// Ratio of physical to logical vertical resolution of the desktop device context. Example:
        /// 1440 physical rows reported as 1152 logical rows give 1440/1152 = 1.25.
        /// </summary>
        public static float GetScalingFactor()
        {
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();

            int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);
            g.ReleaseHdc(desktop);
            g.Dispose();

            float ScreenScalingFactor = (float)PhysicalScreenHeight / (float)LogicalScreenHeight;

            return ScreenScalingFactor; // 1.25 = 125%
        }
        /// <summary>
        /// On Windows with major version 6 or later it scales the primary working area by the
        /// scaling factor and declares the process DPI-aware only if the scaled width is at most
        /// 1920. Example: 1536 at 1.25 gives 1920, so DPI-aware; 2048 at 1.25 gives 2560, so not.
        /// It must run before windows are created to affect them.
        /// </summary>
        public static void SetDPIAwareFlag()
        {
            //Windows Vista
            if (Environment.OSVersion.Version.Major >= 6)
            {

                Rectangle res = Screen.PrimaryScreen.WorkingArea;
                float scalingFactor = GetScalingFactor();

                int width = (int)(res.Width* scalingFactor);
                int height = (int)(res.Height * scalingFactor);

                if (width <= 1920)
                {
                    SetProcessDPIAware();
                }
            }
        }
        /// <summary>
        /// Warning icon and an OK button; a null or empty caption becomes PROBLEM, and allowHtml
        /// turns on HTML-style text formatting in the box.
        /// </summary>
        public static void ShowAlertBox(string txt, string caption = null, bool allowHtml = false)
        {
            if (string.IsNullOrEmpty(caption)) caption = "PROBLEM";
            XtraMessageBox.Show(txt, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, (allowHtml ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False));
        }

        /// <summary>
        /// Same as ShowAlertBox but with the information icon and INFO as the default caption.
        /// </summary>
        public static void ShowInfoBox(string txt, string caption = null,bool allowHtml = false)
        {
            if (string.IsNullOrEmpty(caption)) caption = "INFO";
            XtraMessageBox.Show(txt, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, (allowHtml ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False));
        }
        /// <summary>
        /// Returns true only for Yes; any other result gives false.
        /// </summary>
        public static bool ShowQuestionBox(string txt, string caption = null, bool allowHtml = false)
        {
            bool result = false;
            if (string.IsNullOrEmpty(caption)) caption = "QUESTION";
            result = XtraMessageBox.Show(txt, caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, (allowHtml ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False)) == System.Windows.Forms.DialogResult.Yes;
            return result;
        }

        #region IDialogTools Members

        /// <summary>
        /// Each interface member forwards to the static method of the same name, so COM and .NET
        /// callers share one code path; this one returns a new dialog on every call.
        /// </summary>
        IDataListDialog IDialogTools.CreateDataListDialog()
        {
            return new DataListDialog();
        }

        System.Drawing.Image IDialogTools.CaptureForm(Form form)
        {
            return CaptureForm(form);
        }

        bool IDialogTools.PromptInput(string caption, ref string text)
        {
            // COM callers get the short overload: multiline, with no prompt, owner or size
            // override.
            return PromptInput(caption, ref text);
        }

        int IDialogTools.PromptOptions(string caption, string[] options, int width, int height)
        {
            return PromptOptions(caption, options, width, height);
        }

        bool IDialogTools.PromptCredentials(string caption, ref string userName, ref string password)
        {
            return PromptCredentials(caption, ref userName, ref password);
        }

        bool IDialogTools.ShowQuestionBox(string txt, string caption, bool allowHtml)
        {
            return ShowQuestionBox(txt, caption, allowHtml);
        }

        void IDialogTools.ShowInfoBox(string txt, string caption, bool allowHtml)
        {
            ShowInfoBox(txt, caption, allowHtml);
        }

        void IDialogTools.ShowAlertBox(string txt, string caption, bool allowHtml)
        {
            ShowAlertBox(txt, caption, allowHtml);
        }

        #endregion
    }
}
