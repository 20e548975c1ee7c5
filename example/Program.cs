/*
 * Builds a demo window around three sample customers: a grid fills the form, an editor group
 * docked on the right shows the first customer, and a main bar holds one button per library
 * dialog. The attributes on Customer set the grid columns, their order and grouping, and the tab
 * page of each editor. The server URL from the command line is passed to the support and update
 * dialogs.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Belveza.Forms;
using Belveza.Forms.Attributes;
using Belveza.Forms.ControlBuilder;
using DevExpress.XtraLayout;

namespace Belveza.Forms.Example
{
    /// <summary>
    /// Groups the grid rows by the City property, so both Bern customers fall under one group.
    /// </summary>
    [DataView(Caption = "Customers", GroupBy = new[] { "City" })]
    public class Customer
    {
        // Rank orders the columns 1 to 4, and Chapter puts Name and City on a General tab and the
        // other two on Details.
        [DataCell(Caption = "Name", Width = 160, Rank = 1)]
        [DataEditor(Chapter = "General")]
        public string Name { get; set; }

        [DataCell(Caption = "City", Width = 120, Rank = 2)]
        [DataEditor(Chapter = "General")]
        public string City { get; set; }

        [DataCell(Caption = "Customer since", Width = 120, Rank = 3)]
        [DataEditor(Chapter = "Details")]
        public DateTime Since { get; set; }

        [DataCell(Caption = "Active", Width = 60, Rank = 4)]
        [DataEditor(Chapter = "Details")]
        public bool Active { get; set; }
    }

    /// <summary>
    /// A caller's program: a built form with bars, a grid and an editor group, and buttons that
    /// open the library's dialogs. The first argument is the base URL of the update and support
    /// server (see README.md).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string serverUrl = args.Length > 0 ? args[0].TrimEnd('/') + "/" : "http://127.0.0.1:8080/";
            Application.EnableVisualStyles();

            var customers = new BindingList<Customer>
            {
                new Customer { Name = "Anna Berger", City = "Bern", Since = new DateTime(2019, 4, 1), Active = true },
                new Customer { Name = "Marc Keller", City = "Basel", Since = new DateTime(2021, 9, 15) },
                new Customer { Name = "Lea Frei", City = "Bern", Since = new DateTime(2023, 1, 10), Active = true },
            };

            var builder = new WinFormsControlBuilder();
            var form = builder.InstallForm("Belveza.Forms example", 900, 600, FormStartPosition.CenterScreen);
            var bars = builder.InstallBarManager(form);

            // The Fill grid is added before the Right group, and WinForms docks the last-added
            // control first, so the editors take 320 pixels and the grid fills the rest.
            var grid = builder.InstallGrid(customers);
            grid.Dock = DockStyle.Fill;
            var editors = new LayoutControlGroup { Dock = DockStyle.Right, Width = 320 };
            // Only the first customer is bound here, and nothing in this code follows the grid
            // selection.
            builder.InstallEditors(editors, customers[0]);
            form.Controls.Add(grid);
            form.Controls.Add(editors);

            var main = bars.GetMainBar();
            main.AddButton("About").ItemClick += (s, e) => AboutDialog.ShowAbout();
            main.AddButton("System info").ItemClick += (s, e) => SystemInfoDialog.ShowInfo();
            main.AddButton("Processes").ItemClick += (s, e) =>
            {
                // The using block disposes the dialog once its modal loop returns.
                using (var dialog = new ProcessListDialog(new[] { Path.GetFileName(typeof(Program).Assembly.Location) }))
                    dialog.ShowDialog(form);
            };
            main.AddButton("Note").ItemClick += (s, e) =>
            {
                string text = customers[0].Name;
                // text starts as the first customer's name and is shown only when the prompt
                // returns true.
                if (DialogTools.PromptInput("Note", "Your note:", false, ref text, owner: form))
                    DialogTools.ShowInfoBox(text);
            };
            main.AddButton("Support").ItemClick += (s, e) =>
            {
                var result = SupportDialog.ShowSupportDialog(form, new SupportDialogOptions { HandlerUrl = serverUrl + "support.php", Product = "Example", CustomerName = "Example user" });
                DialogTools.ShowInfoBox(result.Status + " " + result.ErrorMessage);
            };
            main.AddButton("Update").ItemClick += (s, e) =>
            {
                var result = AutoUpdaterDialog.CheckForUpdate(form, new AutoUpdaterOptions
                {
                    BaseUrl = serverUrl,
                    Product = "Example",
                    CurrentVersion = new Version(1, 0, 0, 0),
                    DownloadDirectory = Path.Combine(Path.GetTempPath(), "Belveza.Forms.Example"),
                });
                DialogTools.ShowInfoBox(result.Status + " " + (result.DownloadedFile?.FullName ?? result.ErrorMessage));
            };

            Application.Run(form);
        }
    }
}
