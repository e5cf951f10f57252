/*
 * Wraps the user32 calls for window styles, keyboard layouts, the focused control's selection, the
 * cursor and synthetic key presses in small static methods. The native declarations and their
 * structs are private, except GetForegroundWindow and SetForegroundWindow. The structs are laid
 * out sequentially so their fields line up with the Win32 structures, and each one gets its cbSize
 * set before it is passed, as those calls require.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TouchKeyBoard
{
    /// <summary>
    /// The user32 calls that the window, the view model and the keyboard page make.
    /// </summary>
    public static class WinApi
    {
        public enum WindowLongFlags : int
        {
            /// <summary>
            /// The nIndex that SetWindowLongPtr takes to address a window's extended style.
            /// </summary>
            GWL_EXSTYLE = -20
        }

        /// <summary>
        /// With this flag, LoadKeyboardLayout also makes the loaded layout active.
        /// </summary>
        private const uint KLF_ACTIVATE = 0x00000001;
        /// <summary>
        /// The layout handle goes in lParam; the receiving window decides whether it accepts the
        /// change.
        /// </summary>
        private const uint WM_INPUTLANGCHANGEREQUEST = 0x0050;
        private const uint EM_SETSEL = 0x00B1;
        private const int CURSOR_SHOWING = 0x00000001;
        /// <summary>
        /// keybd_event flag that turns a press into a release; a flags value of 0 means press.
        /// </summary>
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Field order and types mirror the Win32 GUITHREADINFO; changing them alters
        /// Marshal.SizeOf and the field offsets, so the call would fail or return the wrong
        /// handles.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct GUITHREADINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hwndActive;
            public IntPtr hwndFocus;
            public IntPtr hwndCapture;
            public IntPtr hwndMenuOwner;
            public IntPtr hwndMoveSize;
            public IntPtr hwndCaret;
            public RECT rcCaret;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct CURSORINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public int ptScreenPosX;
            public int ptScreenPosY;
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint flags);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll")]
        private static extern bool GetGUIThreadInfo(uint threadId, ref GUITHREADINFO info);

        [DllImport("user32.dll")]
        private static extern bool GetCursorInfo(ref CURSORINFO info);

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// SetWindowLongPtr exists only in 64-bit user32; a 32-bit process calls SetWindowLong.
        /// </summary>
        public static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // IntPtr.Size is 8 only in a 64-bit process; in a 32-bit process IntPtr is 4 bytes, so
            // ToInt32 below cannot overflow.
            if (IntPtr.Size == 8)
            {
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }
            return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
        }

        /// <summary>
        /// Loads and activates the layout (for example "00000804") and asks the foreground window
        /// to change to it.
        /// </summary>
        public static void SwitchKeyboardLayout(string layoutId)
        {
            IntPtr layout = LoadKeyboardLayout(layoutId, KLF_ACTIVATE);
            // The request goes to whichever window is in the foreground when this runs, not to a
            // stored handle.
            PostMessage(GetForegroundWindow(), WM_INPUTLANGCHANGEREQUEST, IntPtr.Zero, layout);
        }

        /// <summary>
        /// Removes the selection in the focused control of that window's thread; the caret stays.
        /// </summary>
        public static void SetNoSelectText(IntPtr hWnd)
        {
            // Only the thread id is used; the focused control is looked up on that thread, since
            // hWnd may be a top-level window rather than the edit control.
            uint threadId = GetWindowThreadProcessId(hWnd, out uint processId);
            GUITHREADINFO info = new GUITHREADINFO();
            info.cbSize = Marshal.SizeOf(info);
            // hwndFocus is zero when that thread has no focused window, and then nothing is sent.
            if (GetGUIThreadInfo(threadId, ref info) && info.hwndFocus != IntPtr.Zero)
            {
                // EM_SETSEL with a start of -1 deselects the current selection without moving the
                // caret.
                SendMessage(info.hwndFocus, EM_SETSEL, new IntPtr(-1), IntPtr.Zero);
            }
        }

        /// <summary>
        /// true when the mouse cursor is on screen; a touch user has none.
        /// </summary>
        public static bool IsCursorVisible()
        {
            CURSORINFO info = new CURSORINFO();
            info.cbSize = Marshal.SizeOf(info);
            // Also false when GetCursorInfo itself fails.
            return GetCursorInfo(ref info) && (info.flags & CURSOR_SHOWING) != 0;
        }

        /// <summary>
        /// Presses and releases the key named by a System.Windows.Forms.Keys name, with Shift,
        /// Ctrl and Alt held around it when asked.
        /// </summary>
        public static void SendKey(string keyName, bool isShift, bool isCtrl, bool isAlt)
        {
            // Enum.Parse throws for a name that is not a Keys member and is case-sensitive; the
            // byte cast keeps the low 8 bits, which for a plain key name is its whole virtual-key
            // code.
            byte key = (byte)(Keys)Enum.Parse(typeof(Keys), keyName);
            byte[] modifiers = new byte[] { (byte)Keys.ShiftKey, (byte)Keys.ControlKey, (byte)Keys.Menu };
            bool[] isHeld = new bool[] { isShift, isCtrl, isAlt };
            // Example: SendKey("A", true, true, false) gives Shift down, Control down, A down, A
            // up, Control up, Shift up. The release loop runs backwards, so the modifiers are let
            // go in reverse order.
            for (int i = 0; i < modifiers.Length; i++)
            {
                if (isHeld[i])
                {
                    keybd_event(modifiers[i], 0, 0, UIntPtr.Zero);
                }
            }
            keybd_event(key, 0, 0, UIntPtr.Zero);
            keybd_event(key, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            for (int i = modifiers.Length - 1; i >= 0; i--)
            {
                if (isHeld[i])
                {
                    keybd_event(modifiers[i], 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
                }
            }
        }
    }
}
