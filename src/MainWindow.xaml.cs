/*
 * Hosts the keyboard window. It loads the key page into its frame before creating the view model,
 * and sets the window's extended style once a window handle exists. On an activate message it
 * briefly takes activation, then hands the foreground back to the window that had it. Dragging
 * with the left button held moves the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Messaging;

namespace TouchKeyBoard
{
    public partial class MainWindow : Window
    {


        public MainWindow()
        {
            InitializeComponent();
            // The page registers its messages before the view model sends the first ones.
            NormalKeyboardPage.Navigate(new TouchKeyBoard.NormalKeyboardPage());
            DataContext = new MainWindowVM();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            //获取窗体句柄
            var source = PresentationSource.FromVisual(this) as HwndSource;
            //设置窗体扩展样式（不抢占焦点）
            if (source != null)
            {
                WinApi.SetWindowLongPtr(source.Handle, (int)WinApi.WindowLongFlags.GWL_EXSTYLE, (IntPtr)(-640531520));
            }

            this.Activate();
            WinApi.SwitchKeyboardLayout("00000804");
            // Records the foreground window first, because Activate makes this window foreground;
            // after switching the layout it restores that window so typing keeps going to it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, InnerMessageDefine.MSG_ACTIVE_WINDOW, (bool isActive) =>
            {
                IntPtr foregroundHandle = WinApi.GetForegroundWindow();
                this.Activate();
                WinApi.SwitchKeyboardLayout("00000804");
                if (foregroundHandle != IntPtr.Zero)
                {
                    WinApi.SetForegroundWindow(foregroundHandle);
                    WinApi.SetNoSelectText(foregroundHandle);
                }
            });
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// While the left button is pressed, DragMove moves the window until the button is
        /// released.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
            { 
                this.DragMove();
            }
        }
    }
}
