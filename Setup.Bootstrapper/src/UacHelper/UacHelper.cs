/*
 * Supplies two things for marking elevation in the UI. The first is whether UAC is on, read from
 * the EnableLUA registry value. The second is a WPF image of the stock shield icon, loaded once
 * and cached in a static field. Errors in either part are shown in a message box rather than
 * thrown.
 */
namespace UacHelper
{
    using Microsoft.Win32;
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    internal class UacHelper
    {
        /// <summary>
        /// Cache for ShieldBitmapSource. It stays null after a failed load, so the next access
        /// tries again.
        /// </summary>
        private static BitmapSource shieldSource = null;

        [DllImport("Shell32.dll")]
        public static extern int SHGetStockIconInfo(SHSTOCKICONID siid, SHGSI uFlags, ref SHSTOCKICONINFO psii);

        [DllImport("user32.dll")]
        public static extern IntPtr DestroyIcon(IntPtr hWnd);

        private static BitmapSource GetUacShieldBitmap()
        {
            try
            {
                // On Windows version 6 and later, the shell stock-icon API is used. Older systems
                // fall back to the System.Drawing shield icon.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    SHSTOCKICONINFO psii = new SHSTOCKICONINFO();
                    // cbSize must be set to the struct size before the call, as SHGetStockIconInfo
                    // requires.
                    psii.cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO));
                    // A failing HRESULT becomes an exception, which the catch below turns into a
                    // message box; the method then returns the current field value.
                    Marshal.ThrowExceptionForHR(SHGetStockIconInfo(SHSTOCKICONID.SIID_SHIELD, SHGSI.SHGSI_ICON | SHGSI.SHGSI_SMALLICON, ref psii));
                    shieldSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(psii.hIcon, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    // The icon handle comes from the shell for the caller to release, so it is
                    // destroyed once the bitmap has been created from it.
                    DestroyIcon(psii.hIcon);
                }
                else
                {
                    shieldSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Shield.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("GetUacShieldBitmap - Exception >> " + e.ToString());
            }

            return shieldSource;
        }

        public static bool IsUacEnabled()
        {
            try
            {
                object enableLua = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "EnableLUA", 0);
                // If the key is missing, GetValue returns null; if the value is missing, it
                // returns the default 0. Both cases give false. A value that is not a DWORD fails
                // the int cast and lands in the catch, which also gives false.
                return ((enableLua != null) && ((int)enableLua != 0));
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("IsUacEnabled - Exception >> " + e.ToString());
            }
            return false;
        }

        public static BitmapSource ShieldBitmapSource
        {
            get
            {
                // Loads on first access. If loading fails and returns null, the field stays null
                // and later accesses retry.
                if (shieldSource == null) shieldSource = GetUacShieldBitmap();
                return shieldSource;
            }
        }

        /// <summary>
        /// Flags for SHGetStockIconInfo. SHGSI_ICONLOCATION and SHGSI_LARGEICON are zero, so OR-ing
        /// them in changes nothing.
        /// </summary>
        [Flags]
        public enum SHGSI : uint
        {
            SHGSI_ICON = 0x000000100,
            SHGSI_ICONLOCATION = 0,
            SHGSI_LARGEICON = 0x000000000,
            SHGSI_LINKOVERLAY = 0x000008000,
            SHGSI_SELECTED = 0x000010000,
            SHGSI_SHELLICONSIZE = 0x000000004,
            SHGSI_SMALLICON = 0x000000001,
            SHGSI_SYSICONINDEX = 0x000004000
        }

        public enum SHSTOCKICONID : uint
        {
            SIID_SHIELD = 0x0000004d,
        }

        /// <summary>
        /// Sequential Unicode layout matching the native structure. szPath is an inline buffer of
        /// 260 characters, and cbSize tells the API the size the caller passes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysIconIndex;
            public int iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }
    }
}
