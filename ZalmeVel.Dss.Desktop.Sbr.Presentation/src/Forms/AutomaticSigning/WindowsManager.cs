/*
 * Helpers the forms call while being set up. Setup centres a form on screen, asks Windows to put
 * it in the foreground and gives it a 64 by 64 logo icon. Native user32 calls are made only on
 * Win32NT; on other platforms the icon is assigned through Form.Icon instead.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZalmeVel.Dss.Desktop.Sbr.Presentation.Properties;

namespace ZalmeVel.Dss.Desktop.Sbr.Presentation.Forms.AutomaticSigning
{
    internal class WindowsManager
    {
        private static void BringToFront(Form f)
        {
            var currentProcess = Process.GetCurrentProcess();
            // Reading Handle creates the native window if it does not exist yet, so this also
            // works before the form is shown.
            var handle = f.Handle;
            // user32 exists on Windows only; elsewhere the window manager brings the form up.
            if (handle != User32.InvalidHandleValue && User32.IsWindows)
            {
                User32.SetForegroundWindow(handle);
            }
        }

        public static void Setup(Form f)
        {
            f.StartPosition = FormStartPosition.CenterScreen;
            BringToFront(f);
            // The logo resource is rendered at 64 by 64, and that size is chosen from it if it
            // holds several images.
            var icon = new Icon(Resources.YouSignLogo256, new Size(64, 64));
            User32.SetIcon(f, icon);
        }

        public static void SetIcon(Form f, Icon i)
        {
            User32.SetIcon(f, i);
        }

        private static class User32
        {
            internal const int SW_MAXIMIZE = 3;
            internal static readonly IntPtr InvalidHandleValue = IntPtr.Zero;
            /// <summary>
            /// This is evaluated once, when the class is first used.
            /// </summary>
            internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

            [DllImport("User32.dll")]
            internal static extern IntPtr SetForegroundWindow(IntPtr hWnd);

            [DllImport("user32.dll")]
            internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            private const uint WM_SETICON = 0x0080;
            private const int ICON_SMALL = 0;
            private const int ICON_BIG = 1;

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            private static extern IntPtr SendMessage(
                IntPtr hWnd,
                uint Msg,
                int wParam,
                IntPtr lParam
            );

            internal static void SetIcon(Form f, Icon bigIcon)
            {
                // With a non-zero handle, non-Windows platforms assign Form.Icon. On Windows,
                // WM_SETICON with ICON_BIG sets only the window's large icon and leaves the small
                // caption icon as it was. A null icon or a zero handle does nothing.
                if (bigIcon != null && f.Handle != InvalidHandleValue && !IsWindows)
                {
                    // Without user32 the icon goes to Form.Icon.
                    f.Icon = bigIcon;
                }
                else if (bigIcon != null && f.Handle != InvalidHandleValue)
                {
                    SendMessage(f.Handle, WM_SETICON, ICON_BIG, bigIcon.Handle);
                }
            }
        }
    }
}
