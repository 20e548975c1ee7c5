/*
 * Wraps user32 calls for raising windows, for Z-order changes and for reading or writing the
 * foreground lock timeout. ForceForegroundWindow chains these calls to give a window the
 * foreground, and EndEdit forces a form's focused control to give up focus.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Belveza.Forms
{
    internal static class WindowUtils
    {
        // Define the P/Invoke constants and functions.

        private const int SW_SHOW = 5;

        // Constants for SetWindowPos HWND_TOPMOST
        public const int HWND_TOPMOST = -1;
        public const int HWND_NOTOPMOST = -2;
        public const int SWP_NOMOVE = 0x0002;
        public const int SWP_NOSIZE = 0x0001;
        /// <summary>
        /// 0x0001 | 0x0002 = 0x0003, so SetWindowPos with these flags ignores x, y, cx and cy and
        /// changes only the Z order, for example with HWND_TOPMOST.
        /// </summary>
        public const int FLAGS = SWP_NOMOVE | SWP_NOSIZE;

        public enum SetPos
        {
            HWND_TOPMOST = -1,
            HWND_NOTOPMOST = -2,
            SWP_NOSIZE = 0x0001,
            SWP_NOMOVE = 0x0002
        }

        /// <summary>
        /// uiAction codes for SystemParametersInfo; the GET code writes its result through pvParam,
        /// so it needs the by-reference wrapper.
        /// </summary>
        public enum Spi
        {
            SPI_GETFOREGROUNDLOCKTIMEOUT = 0x2000,
            SPI_SETFOREGROUNDLOCKTIMEOUT = 0x2001
        }

        public enum Spif
        {
            SPIF_UPDATEINIFILE = 0x01,
            SPIF_SENDCHANGE = 0x02
        }

        [DllImport("user32")]
        public static extern int BringWindowToTop(IntPtr hwnd);

        [DllImport("User32")]
        public static extern int SetForegroundWindow(IntPtr hwnd);

        // C# Wrapper for SystemParametersInfo function
        [DllImport("user32.dll")]
        public static extern bool SystemParametersInfo(
            uint uiAction,
            uint uiParam,
            uint pvParam,
            uint fWinIni);

        // Another wrapper which passes pvParam by reference
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        public static extern
          bool
          SystemParametersInfo2(
                 uint uiAction,
                 uint uiParam,
                 ref uint pvParam,
                 uint fWinIni);


        [DllImport("user32")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32")]
        private static extern int IsIconic(IntPtr hWnd);

        /// <summary>
        /// Passing 0 as the second argument asks for no process id; only the returned thread id is
        /// used.
        /// </summary>
        [DllImport("user32")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, int reserved);

        [DllImport("user32")]
        private static extern int ShowWindow(IntPtr hWnd, int opcode);

        [DllImport("user32")]
        private static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool fAttach);

        [DllImport("User32")]
        public static extern int SetWindowPos(IntPtr hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        public static bool ForceForegroundWindow(IntPtr hWnd)
        {
            const int SW_RESTORE = 9;
            int foreThread = 0, appThread = 0;
            long Ret = 0;

            // A window that already has the foreground, or a zero handle, makes no calls and
            // returns false.
            if (hWnd == GetForegroundWindow() | hWnd == IntPtr.Zero)
                Ret = 0;
            else
            {
                foreThread = GetWindowThreadProcessId(GetForegroundWindow(), 0);
                appThread = GetWindowThreadProcessId(hWnd, 0);
                if (foreThread != appThread)
                {
                    // Joining the two threads' input for the duration of SetForegroundWindow, then
                    // detaching, keeps the queues joined only for that call.
                    AttachThreadInput(foreThread, appThread, true);
                    Ret = SetForegroundWindow(hWnd);
                    AttachThreadInput(foreThread, appThread, false);
                }
                else
                    Ret = SetForegroundWindow(hWnd);
                // Restoring happens after the focus attempt and whether or not it succeeded.
                if (IsIconic(hWnd) != 0)
                {
                    ShowWindow(hWnd, SW_RESTORE);
                }

            }
            // Only a nonzero SetForegroundWindow result yields true.
            return Ret != 0;
        }

        /// <summary>
        /// Disabling the active control pushes focus off it; re-enabling leaves it enabled but does
        /// not return focus. Does nothing without an active control.
        /// </summary>
        public static void EndEdit(Form frm)
        {
            if (frm.ActiveControl != null)
            {
                Control ctl = frm.ActiveControl;
                ctl.Enabled = false;
                ctl.Enabled = true;
            }
        }

    }
}
