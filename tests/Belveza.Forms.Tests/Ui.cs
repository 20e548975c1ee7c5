using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belveza.Forms.Tests
{
    /// <summary>
    /// Drives modal dialogs as a user would: a timer on the test thread's message loop acts on the
    /// dialog once it is shown. A dialog still open after the watchdog's time is closed, so a broken
    /// job fails its test instead of hanging the run.
    /// </summary>
    static class Ui
    {
        public static void OnForm<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f)));
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                Watchdog(form);
                act(form);
            };
            timer.Start();
        }

        /// <summary>Presses the button whose text is the given one (Mono's message box included).</summary>
        public static void OnMessageBox(string buttonText)
        {
            OnForm<Form>(f => Press(f, buttonText), f => f.GetType().Name == "MessageBoxForm");
        }

        static void Watchdog(Form form)
        {
            var dog = new Timer { Interval = 20000 };
            dog.Tick += (s, e) => { dog.Dispose(); if (!form.IsDisposed) form.Close(); };
            dog.Start();
        }

        public static IEnumerable<T> All<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t) yield return t;
                foreach (var d in All<T>(c)) yield return d;
            }
        }

        public static void Press(Control root, string text)
        {
            All<Button>(root).First(b => b.Text.Replace("&", "") == text).PerformClick();
        }
    }
}
