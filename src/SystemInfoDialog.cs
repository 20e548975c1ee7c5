/*
 * Shows a fixed-size dialog that summarizes the running program: the entry assembly version, a
 * barcode API label, the Office applications whose server files exist, the versions of loaded and
 * on-disk DLLs, and the process environment variables. The Load handler fills the labels and the
 * Office list. It gets each application's icon through ExtractIconFromExe and stores it in the
 * shared image list under its ProgID, then fills the other two tabs through fillEnvironmentVars
 * and fillDLLFileNames. ShowInfo creates one instance, shows it modally and disposes it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.IO;
using Belveza.Utils;
using System.Reflection;


namespace Belveza.Forms
{
    public partial class SystemInfoDialog : Form
    {
        [DllImport("Shell32", CharSet = CharSet.Auto)]
        private static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);

        [DllImport("User32.dll", SetLastError = true)]
        private static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Returns a managed copy of the first icon in file, in large or small size, or null when
        /// there is none. The unwanted size goes to hDummy so that only one handle is asked for.
        /// Clone is required because the finally block destroys every native handle, including the
        /// one the temporary Icon wraps. Any exception comes out wrapped in an
        /// ApplicationException.
        /// </summary>
        public static System.Drawing.Icon ExtractIconFromExe(string file, bool large)
        {
            int readIconCount = 0;
            IntPtr[] hDummy = new IntPtr[1] { IntPtr.Zero };
            IntPtr[] hIconEx = new IntPtr[1] { IntPtr.Zero };

            try
            {
                if (large)
                    readIconCount = ExtractIconEx(file, 0, hIconEx, hDummy, 1);
                else
                    readIconCount = ExtractIconEx(file, 0, hDummy, hIconEx, 1);

                if (readIconCount > 0 && hIconEx[0] != IntPtr.Zero)
                {
                    // Get first icon.
                    System.Drawing.Icon extractedIcon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIconEx[0]).Clone();
                    return extractedIcon;
                }
                else // No icon found.
                    return null;
            }
            catch (Exception exc)
            {
                throw new ApplicationException("Could not extract icon", exc);
            }
            finally
            {
                foreach (IntPtr ptr in hIconEx)
                    if (ptr != IntPtr.Zero)
                        DestroyIcon(ptr);

                foreach (IntPtr ptr in hDummy)
                    if (ptr != IntPtr.Zero)
                        DestroyIcon(ptr);
            }
        }


        /// <summary>
        /// Becomes true when panelTarget is double-clicked; nothing in the dialog sets it back to
        /// false.
        /// </summary>
        public bool Target = false;

	    public SystemInfoDialog()
	    {
	        InitializeComponent();
	    }

	    private void FormSystemInfo_Load(object sender, EventArgs e)
	    {
	        string sBarcodeAPIVersion = "";
	        String sVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();

		    // These are parallel arrays: index i pairs a ProgID with its display caption, so both
		    // must keep the same order and length.
		    String[] sProgID = { "Access.Application", "Outlook.Application", "Word.Application", "Excel.Application", "PowerPoint.Application" };
            String[] sCaptions = { "Microsoft Access", "Microsoft Outlook", "Microsoft Word", "Microsoft Excel", "Microsoft PowerPoint" };

		    if (sBarcodeAPIVersion == string.Empty) sBarcodeAPIVersion = "<nicht installiert>";
		    lblBarcodeAPI.Text = sBarcodeAPIVersion;

		    lblVersion.Text = sVersion;


		    for(int i=0;i< sProgID.Length;i++)
		    {
		        bool isLive = true;
			    String sPath = DialogTools.GetActiveXServerPath(sProgID[i], ref isLive);

			    // An application whose resolved path is not an existing file gets no row at all.
			    if (System.IO.File.Exists(sPath))
			    {
			        System.Drawing.Icon ico = ExtractIconFromExe(sPath, true);
			        if (ico != null)
			            ilLVMain.Images.Add(sProgID[i], ico);
			        ListViewItem itm = new ListViewItem(sCaptions[i]);
			        itm.ImageKey = sProgID[i];

			        String sVersionAPP = "<nicht installiert>";
			        FileVersionInfo vinfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(sPath);
			        sVersionAPP = vinfo.ProductVersion;

			        itm.SubItems.Add(sVersionAPP);
			        lvOfficeApps.Items.Add(itm);
			    }
		    }

	        fillEnvironmentVars();
            fillDLLFileNames();
        }

        /// <summary>
        /// Builds a case-insensitive map from path to version. It first takes the assembly version
        /// of each assembly loaded in the current AppDomain. It then adds the file version of each
        /// *.dll in the entry assembly's folder and in PrivateBinPath, if that is set, skipping any
        /// path already present so that a loaded assembly keeps its assembly version. Rows show
        /// only the file name, so one name found in two folders appears twice.
        /// </summary>
        private void fillDLLFileNames()
        {
            AppDomain domain = AppDomain.CurrentDomain;

            // Alle geladenen Assemblies
            var loadedVersions = new System.Collections.Generic.Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

            foreach (var asm in domain.GetAssemblies())
            {
                try
                {
                    string file = asm.Location;
                    if (!loadedVersions.ContainsKey(file))
                    {
                        var asmName = asm.GetName();
                        if (asmName.Version != null)
                        {
                            loadedVersions[file] = asmName.Version.ToString();
                        }
                    }
                }
                catch (Exception)
                {
                    // Skip Assemblies, die keinen Location haben (dynamisch)
                }
            }

            // Alle DLLs im Anwendungsverzeichnis
            var searchDirs = new System.Collections.Generic.List<string>();
            searchDirs.Add(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

            // PrivateBinPath, falls gesetzt
            string privatePath = null;
            if (AppDomain.CurrentDomain.SetupInformation != null)
                privatePath = AppDomain.CurrentDomain.SetupInformation.PrivateBinPath;
            if (AppDomain.CurrentDomain.SetupInformation != null && !string.IsNullOrEmpty(privatePath))
                searchDirs.Add(privatePath);

            foreach (var dir in searchDirs)
            {
                if (!Directory.Exists(dir))
					continue;
                string[] dllFiles = Directory.GetFiles(dir, "*.dll");
                foreach (var dllFile in dllFiles)
                {
                    // Directory.GetFiles returns full paths, like asm.Location, so a loaded
                    // assembly is matched here when the two paths agree apart from case.
                    if (loadedVersions.ContainsKey(dllFile))
					{
						// Schon im Dictionary für geladene Assemblies vorhanden
						continue;
					}

					try
					{
						// FileVersionInfo laden
						var fvi = FileVersionInfo.GetVersionInfo(dllFile);
						loadedVersions[dllFile] = fvi.FileVersion;
					}
					catch (Exception)
					{
						// Dateifehler
					}
				}
			}

            // Ausgabe
            lvVersions.Items.Clear();

            foreach (var kvp in loadedVersions)
            {
                var itm = new ListViewItem(Path.GetFileName(kvp.Key));
                itm.SubItems.Add(kvp.Value);
                lvVersions.Items.Add(itm);
            }
        }

		/// <summary>
		/// Lists each environment variable of the current process as a name/value row. Clearing the
		/// list first stops a repeated call from adding duplicate rows.
		/// </summary>
		private void fillEnvironmentVars()
        {
            System.Collections.IDictionary eVars = Environment.GetEnvironmentVariables();

            lvEnvironmentVars.Items.Clear();

            foreach (string key in eVars.Keys)
            {
                ListViewItem itm = new ListViewItem(key);
                itm.SubItems.Add(Convert.ToString(eVars[key]));
                lvEnvironmentVars.Items.Add(itm);
            }
        }

        private void panelTarget_DoubleClick(object sender, EventArgs e)
        {
            Target = true;
        }

        /// <summary>
        /// Blocks until the dialog closes. The using statement disposes the form, because a form
        /// shown with ShowDialog is not disposed when it closes.
        /// </summary>
        public static void ShowInfo()
        {
            using (SystemInfoDialog infoForm = new SystemInfoDialog())
            {
                infoForm.ShowDialog();
            }
        }
    }
}
