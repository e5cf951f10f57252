/*
 * Acts as the view model for the keyboard window: it exposes position, size, fold, anchor and
 * visibility for binding, and decides when the keyboard shows. At construction it centers the
 * window and loads the saved configuration. It then starts three inputs: a 500 ms timer that polls
 * cursor visibility, a UI Automation focus callback that shows or hides the keyboard in Auto mode,
 * and an HTTP commander whose get and change events read or write the shared _appConfig. Display
 * mode links these paths: AlwaysShow and AlwaysHide force visibility and set the anchor, while
 * Auto leaves visibility to the focus callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace TouchKeyBoard
{
    public class MainWindowVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private KeysLayoutModel _keysInfoModel = new KeysLayoutModel();
        private System.Windows.Automation.AutomationFocusChangedEventHandler _fcEvent = null;
        /// <summary>
        /// Relative path, so it resolves against the process's current directory, not the
        /// executable's folder.
        /// </summary>
        private string _winformWhiteListFileName = "./config/WhiteList.json";  //用于过滤存在光标闪烁的窗体

        //与外部控制的对接
        private IExternalCommander _externalCommand = null;

        /// <summary>
        /// Built with APP_CONFIG_FILENAME; static field initializers run before the first instance
        /// is created, so the path is already set here.
        /// </summary>
        private AppConfigManager _configManager = new AppConfigManager(APP_CONFIG_FILENAME);
        private double _left = 0;
        private double _top = 0;
        /// <summary>
        /// These defaults are the size InitWindow centers, since it runs before any config is
        /// loaded.
        /// </summary>
        private double _width = 1200;
        private double _height = 450;
        private bool _isWindowFold = false;
        private bool _isWindowAnchor = false;

        /// <summary>
        /// Stays null until InitAppConfig. The automation callback, the HTTP handlers and the
        /// Visiable setter read it, so the constructor loads the config before registering them.
        /// </summary>
        private AppConfig _appConfig = null;

        /// <summary>
        /// Only Width and Height are read, so the folded window is 100 by 40.
        /// </summary>
        private Rect MINIMIZE_LAYOUT = new Rect() { X = 20, Y = 60, Width = 100, Height = 40 };
        /// <summary>
        /// Keeps only the unfolded width and height; the unfolded Left is recomputed from the right
        /// edge.
        /// </summary>
        private Rect _lastWinPos = new Rect();

        //检查光标是否存在
        private bool _isHasCursor = false;
        private const int _checkCursorCount = 3; //3次
        private int _curCheckCursorNum = 0;

        /// <summary>
        /// A WinForms timer raises Tick on the thread that started it, here the constructor's
        /// thread.
        /// </summary>
        private System.Windows.Forms.Timer _checkCursorTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// 程序配置文件存储目录
        /// </summary>
        static string APP_CONFIG_FILENAME = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/NVirtualKeyboard/AppConfig.json";

        //虚拟键盘窗体相关的属性
        private Visibility _visibility = Visibility.Hidden;

        /// <summary>
        /// Left, Top, Width and Height notify only when the value actually changes, so repeated
        /// layout commands with the same numbers cause no rebinding.
        /// </summary>
        public double Left
        {
            get
            {
                return _left;
            }
            set
            {
                if(value != _left)
                { 
                    _left = value;
                    NotifyPropertyChanged("Left");
                }
            }
        }
        public double Top
        {
            get
            {
                return _top;
            }
            set
            {
                if(value != _top)
                {
                    _top = value;
                    NotifyPropertyChanged("Top");
                }
            }
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                if(_width != value)
                {
                    _width = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }
        /// <summary>
        /// 高度
        /// </summary>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                if(_height != value)
                {
                    _height = value;
                    NotifyPropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// Unlike the size properties, the fold and anchor setters notify on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public bool IsWindowFold
        {
            get
            {
                return _isWindowFold;
            }
            set
            {
                    _isWindowFold = value;
                    NotifyPropertyChanged("IsWindowFold");
            }
        }

        public bool IsWindowAnchor
        {
            get
            {
                return _isWindowAnchor;
            }
            set
            {
                _isWindowAnchor = value;
                NotifyPropertyChanged("IsWindowAnchor");
            }
        }

        /// <summary>
        /// 最小化命令
        /// </summary>
        public ICommand CommandMinimize { get; set; }

        /// <summary>
        /// 锚定/自动显示命令
        /// </summary>
        public ICommand CommandAnchor { get; set; }

        /// <summary>
        /// 关闭命令
        /// </summary>
        public ICommand CommandCloseWin { get; set; }

        public Visibility Visiable
        {
            get { return _visibility; }
            set
            {
                //若是需要清除按键状态的话，则先发送命令清除按键状态
                if (_appConfig != null && _appConfig.IsClearSpecialKeyWhenHidden == true)
                {
                    // Runs synchronously on the UI dispatcher and compares the old _visibility
                    // with the new value, so it must run before _visibility is overwritten. Only a
                    // Visible-to-Hidden change sends the clear message; Hidden to Hidden sends
                    // nothing.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate ()
                    {
                        if (_visibility == Visibility.Visible && value == Visibility.Hidden)
                        {
                            //发送清除键盘的消息
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, InnerMessageDefine.MSG_CLEAR_SPERIALKEY_STATUS);
                        }
                    }));
                }
                _visibility = value;
                LoggerInstance.Logger.Debug("Set Visibility:" + Visiable.ToString());
                NotifyPropertyChanged("Visiable");
            }
        }

        public MainWindowVM()
        {
            // In the designer only the size is set; no config, timer, automation hook or HTTP
            // listener is started.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                Debug.WriteLine("Is In Design Mode");
                this.Width = 1200;
                this.Height = 450;
            }
            else
            {
                // Centers the window using the default 1200 by 450 size, before the config is
                // read.
                InitWindow();
                Debug.WriteLine("Is Not In Design Mode");
                CommandMinimize = new RelayCommand(this.OnCommandMinimizeClick);
                CommandAnchor = new RelayCommand(this.OnCommandAnchorClick);
                CommandCloseWin = new RelayCommand(this.OnCloseWinClick);


                // Must come before the automation hook and HttpCommander below, which dereference
                // _appConfig.
                InitAppConfig();

                //检查输入框光标是否存在
                _checkCursorTimer.Interval = 500;  //500ms
                // Every 500 ms the tick overwrites _isHasCursor with the current cursor
                // visibility.
                _checkCursorTimer.Tick += _checkCursorTimer_Tick;
                _checkCursorTimer.Start();


                // AutomationManager calls back with isShow; the callback acts only while the
                // display mode is Auto.
                _fcEvent = AutomationManager.RegistAutomationEvent(_winformWhiteListFileName, (bool isShow) =>
                {
                    if (_appConfig.KBDisplayMode != KeyboardDisplayMode.Auto)  //若是不是自动的，则直接返回
                    {
                        return;
                    }
                    //每次光标事件都去获取光标是否非可视，若是光标可视则不显示键盘
                    CheckCursorAndSetStatus();
                    LoggerInstance.Logger.Debug(String.Format("isShow:{0}, isHasCursor:{1}",isShow, _isHasCursor));
                    // Example: isShow true with a visible cursor gives false outside test mode, so
                    // the keyboard hides; in test mode the cursor is ignored and it shows.
                    var isShowHack = isShow;
                    if (_appConfig.IsTestMode == false)
                    {
                        //在不是测试模式的情况下判断当前光标是否存在
                        isShowHack = isShow && !_isHasCursor;
                    }
                    if (isShowHack == true)
                    {
                        // A keyboard is set Visible only when it is Hidden, which avoids a
                        // redundant notification. Hiding is applied every time, and the setter
                        // sends the clear message only on a real Visible-to-Hidden change.
                        if (Visiable == Visibility.Hidden)
                        {
                            Visiable = Visibility.Visible;
                        }
                    }
                    else
                    {
                        Visiable = Visibility.Hidden;
                    }
                });

                // Port comes from the loaded config; the listeners are attached before Start is
                // called.
                _externalCommand = new HttpCommander()
                {
                    Port = _appConfig.ConnectionPort
                };
                RegisterExternalCommandListener(_externalCommand.CommandListener);
                _externalCommand.Start();
            }
        }

        /// <summary>
        /// 判断光标的非可视性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _checkCursorTimer_Tick(object sender, EventArgs e)
        {
            CheckCursorAndSetStatus();
        }

        /// <returns>
        /// true: 有光标
        /// flase:无光标
        /// </returns>
        private bool CheckCursorAndSetStatus()
        {
            // Reads the visibility through WinApi, stores it in _isHasCursor and returns it; both
            // the timer and the focus callback call this.
            bool isVisible = WinApi.IsCursorVisible();
            _isHasCursor = isVisible;
            return isVisible;
        }

        /// <summary>
        /// Each setting has a Get handler, which fills the args object for the commander to read
        /// back, and a Change handler, which updates _appConfig and applies any side effect.
        /// </summary>
        private void RegisterExternalCommandListener(IExternalCommandEvent listener)
        {
            listener.ChangeLayoutEvent += Listener_ChangeLayoutEvent;
            listener.ChangePositionEvent += Listener_ChangePositionEvent;
            listener.GetLayoutEvent += Listener_GetLayoutEvent;

            listener.ChangeDisplayModeEvent += Listener_ChangeDisplayModeEvent;
            listener.GetDisplayModeEvent += Listener_GetDisplayModeEvent;

            listener.ChangeVisibilityEvent += Listener_ChangeVisibilityEvent;
            listener.GetVisibilityEvent += Listener_GetVisibilityEvent;

            listener.ChangeThemeEvent += Listener_ChangeThemeEvent;
            listener.GetThemeEvent += Listener_GetThemeEvent;

            listener.ChangeLanguageEvent += Listener_ChangeLanguageEvent;
            listener.GetLanguageEvent += Listener_GetLanguageEvent;

            listener.ChangeIMELangEditableEvent += Listener_ChangeIMELangEditableEvent;
            listener.GetIMELangEditableEvent += Listener_GetIMELangEditableEvent;

            listener.ChangeConfigEvent += Listener_ChangeConfigEvent;
            listener.GetConfigEvent += Listener_GetConfigEvent;

            listener.ChangeTestModeEvent += Listener_ChangeTestModeEvent;
            listener.GetTestModeEvent += Listener_GetTestModeEvent;

            listener.ChangeClearSpecialKeyWhenHiddenEvent += Listener_ChangeClearSpecialKeyWhenHiddenEvent;
            listener.GetClearSpecialKeyWhenHiddenEvent += Listener_GetClearSpecialKeyWhenHiddenEvent;
        }

        #region 外部命令响应的函数
        private void Listener_GetTestModeEvent(object sender, GetTestModeEventArgs args)
        {
            args.IsTestMode = _appConfig.IsTestMode;
        }

        private void Listener_ChangeTestModeEvent(object sender, ChangeTestModeEventArgs args)
        {
            _appConfig.IsTestMode = args.IsTestMode;
        }

        private void Listener_GetConfigEvent(object sender, GetConfigEventArgs args)
        {
            // Builds a new snapshot; test mode is not part of it and is read only through
            // GetTestModeEvent.
            args.Config = new KeyBoardConfig()
            {
                DisplayMode = _appConfig.KBDisplayMode,
                Language = _appConfig.DisplayLanguage,
                Theme = _appConfig.Theme,
                CanChangeIMELanguage = _appConfig.CanChangeIMELanguage,
                IsClearSpecialKeyWhenHidden = _appConfig.IsClearSpecialKeyWhenHidden                
            };
        }

        private void Listener_ChangeConfigEvent(object sender, ChangeConfigEventArgs args)
        {
            // A null config is ignored. Each field goes through its own Change handler, so the
            // same side effects run as for single commands: visibility and anchor for display
            // mode, the theme switch, and the IME message.
            if(args.Config != null)
            {
                Listener_ChangeDisplayModeEvent(this, new ChangeDisplayModeEventArgs() { DisplayMode = args.Config.DisplayMode });
                Listener_ChangeLanguageEvent(this, new ChangeLanguageEventArgs() { Language = args.Config.Language });
                Listener_ChangeThemeEvent(this, new ChangeThemeEventArgs() { Theme = args.Config.Theme });
                Listener_ChangeIMELangEditableEvent(this, new ChangeIMELangEditableEventArgs() { CanChangeIMELanguage = args.Config.CanChangeIMELanguage });
                Listener_ChangeClearSpecialKeyWhenHiddenEvent(this, new ChangeClearSpecialKeyWhenHiddenEventArgs() { IsClearSpecialKeyWhenHidden = args.Config.IsClearSpecialKeyWhenHidden });
            }
        }

        private void Listener_GetIMELangEditableEvent(object sender, GetIMELangEditableEventArgs args)
        {
            args.CanChangeIMELanguage = _appConfig.CanChangeIMELanguage;
        }

        private void Listener_ChangeIMELangEditableEvent(object sender, ChangeIMELangEditableEventArgs args)
        {
            _appConfig.CanChangeIMELanguage = args.CanChangeIMELanguage;
            // Stores the flag and broadcasts it through the messenger, so any registered recipient
            // updates without a reference to this class.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<bool>(args.CanChangeIMELanguage, InnerMessageDefine.MSG_SET_IMELanguageEditable);
        }

        private void Listener_GetLanguageEvent(object sender, GetLanguageEventArgs args)
        {
            args.Language = _appConfig.DisplayLanguage;
        }

        private void Listener_ChangeLanguageEvent(object sender, ChangeLanguageEventArgs args)
        {
            // Only stored; nothing here applies the language to the window.
            _appConfig.DisplayLanguage = args.Language;
        }

        private void Listener_GetThemeEvent(object sender, GetThemeEventArgs args)
        {
            args.Theme = _appConfig.Theme;
        }

        private void Listener_ChangeThemeEvent(object sender, ChangeThemeEventArgs args)
        {
            _appConfig.Theme = args.Theme;

            // The theme is passed to ThemeManager by its ToString name.
            ThemeManager.SwitchTheme(_appConfig.Theme.ToString());
        }

        /// <summary>
        /// 获取非虚拟键盘窗口的可视性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Listener_GetVisibilityEvent(object sender, GetVisibilityEventArgs args)
        {
            // Only Visible and Hidden are mapped; for any other value, such as Collapsed,
            // args.Visibility keeps its prior value.
            if (this.Visiable == System.Windows.Visibility.Visible)
            {
                args.Visibility = KeyboardVisiblity.Visible;
            }
            else if (this.Visiable == System.Windows.Visibility.Hidden)
            {
                args.Visibility = KeyboardVisiblity.Hidden;
            }
        }

        private void Listener_ChangeVisibilityEvent(object sender, ChangeVisibilityEventArgs args)
        {
            // Runs synchronously on the UI dispatcher, so the caller returns only after the change
            // is applied.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate ()
            {
                var displayMode = _appConfig.KBDisplayMode;
                //当设置的可视性命令和目前的显示模式冲突的时候，可视性的设置无效
                if (args.Visibility == KeyboardVisiblity.Visible &&
                    displayMode == KeyboardDisplayMode.AlwaysHide)  //总是不显示
                {
                    return;
                }
                else if (args.Visibility == KeyboardVisiblity.Hidden &&
                    displayMode == KeyboardDisplayMode.AlwaysShow)  //总是显示
                {
                    return;
                }

                // Only a request that agrees with the mode reaches here: for example Hidden under
                // AlwaysHide, or either value under Auto.
                if (args.Visibility == KeyboardVisiblity.Visible)
                {
                    Visiable = System.Windows.Visibility.Visible;
                }
                else if (args.Visibility == KeyboardVisiblity.Hidden)
                {
                    Visiable = System.Windows.Visibility.Hidden;
                }


            }));


        }

        private void Listener_GetDisplayModeEvent(object sender, GetDisplayModeEventArgs args)
        {
            args.DisplayMode = _appConfig.KBDisplayMode;
        }

        private void Listener_ChangeDisplayModeEvent(object sender, ChangeDisplayModeEventArgs args)
        {
            KeyboardDisplayMode currentDisplayMode = args.DisplayMode;
            // Stored before the dispatcher call, so later reads of _appConfig already see the new
            // mode.
            _appConfig.KBDisplayMode = args.DisplayMode;

            // AlwaysShow forces Visible and AlwaysHide forces Hidden. Auto leaves visibility
            // unchanged for the focus callback to decide.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
            {
                //设置显示状态
                if (currentDisplayMode == KeyboardDisplayMode.AlwaysShow)
                {
                    this.Visiable = Visibility.Visible;
                }
                else if (currentDisplayMode == KeyboardDisplayMode.AlwaysHide)
                {
                    this.Visiable = Visibility.Hidden;
                }
            });
            // The anchor button state is derived only from the mode.
            ChangeAnchorByDisplayMode(currentDisplayMode);
        }

        private void Listener_GetLayoutEvent(object sender, GetLayoutEventArgs args)
        {
            // Values are truncated to int: a Left of 359.6 is reported as 359.
            args.X = (int)Left;
            args.Y = (int)Top;
            args.Width = (int)Width;
            args.Height = (int)Height;
        }

        private void Listener_ChangePositionEvent(object sender, ChangePositionEventArgs args)
        {
            System.Diagnostics.Debug.WriteLine($"x:{args.X}, y:{args.Y}");
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
            {
                // Moves the window without resizing; ChangeLayoutEvent also sets the size.
                this.Left = args.X;
                this.Top = args.Y;
            });
        }

        private void Listener_GetClearSpecialKeyWhenHiddenEvent(object sender, GetClearSpecialKeyWhenHiddenEventArgs args)
        {
            args.IsClearSpecialKeyWhenHidden = _appConfig.IsClearSpecialKeyWhenHidden;
        }

        private void Listener_ChangeClearSpecialKeyWhenHiddenEvent(object sender, ChangeClearSpecialKeyWhenHiddenEventArgs args)
        {
            _appConfig.IsClearSpecialKeyWhenHidden = args.IsClearSpecialKeyWhenHidden;
        }
            #endregion

        private void Listener_ChangeLayoutEvent(object sender, ChangeLayoutEventArgs args)
        {
            System.Diagnostics.Debug.WriteLine($"x:{args.X}, y:{args.Y}");
            // Sets position and size in one dispatcher call; each setter notifies only if its
            // value differs.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate ()
            {
                this.Left = args.X;
                this.Top = args.Y;
                this.Width = args.Width;
                this.Height = args.Height;
            });
        }

        private void InitWindow()
        {
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;

            double winWidth = Width;
            double winHeight = Height;
            // Centers in the work area, which excludes the taskbar. For example, a 1920 by 1040
            // area with the 1200 by 450 default gives Left 360 and Top 295.
            Left = screenWidth / 2 - winWidth / 2;
            Top = screenHeight / 2 - winHeight / 2;
        }

        private void InitAppConfig()
        {
            // LoadConfig supplies the config through an out parameter. It is stored before the
            // handlers below run, because they read _appConfig.
            _configManager.LoadConfig(out var appConfig);
            _appConfig = appConfig;
            //初始化一些作用于窗体的配置
            Listener_ChangeDisplayModeEvent(this, new ChangeDisplayModeEventArgs() { DisplayMode = appConfig.KBDisplayMode });
            Listener_ChangeIMELangEditableEvent(this, new ChangeIMELangEditableEventArgs() { CanChangeIMELanguage = appConfig.CanChangeIMELanguage });
            // Language, test mode and the clear-key flag are only kept in _appConfig; no handler
            // runs for them at startup.
            Listener_ChangeThemeEvent(this, new ChangeThemeEventArgs() { Theme = appConfig.Theme });


            //根据当前模式变换锚点显示的状态
            ChangeAnchorByDisplayMode(_appConfig.KBDisplayMode);
        }

        private void ChangeAnchorByDisplayMode(KeyboardDisplayMode displayMode)
        {
            // The anchor is on only for AlwaysShow; Auto and AlwaysHide both clear it.
            if (displayMode == KeyboardDisplayMode.AlwaysShow)
            {
                IsWindowAnchor = true;
            }
            else
            {
                IsWindowAnchor = false;
            }
        }

        private void OnCommandMinimizeClick()
        {
            // Folding keeps the right edge fixed. With Left 100 and Width 1200, the new Left is
            // 100 + 1200 - 100 = 1200, and unfolding gives 1200 - 1200 + 100 = 100 again.
            if (!IsWindowFold)
            {
                _lastWinPos.Width = Width;
                _lastWinPos.Height = Height;
                Debug.WriteLine("click");
                // Computed before Width is changed, since it reads the unfolded Width.
                double left = Left + Width - MINIMIZE_LAYOUT.Width;
                Width = MINIMIZE_LAYOUT.Width;
                Height = MINIMIZE_LAYOUT.Height;
                Left = left;
                IsWindowFold = true;
            }
            else
            {
                // Left is rebuilt from the current right edge, so moving the folded window also
                // moves where the full window reopens.
                Left = Left - _lastWinPos.Width + MINIMIZE_LAYOUT.Width;
                Width=_lastWinPos.Width;
                Height=_lastWinPos.Height;
                IsWindowFold = false;
            }


        }

        private void OnCommandAnchorClick()
        {
            // Toggles between AlwaysShow and Auto through the display-mode handler. From
            // AlwaysHide the anchor is off, so a click goes to AlwaysShow.
            if (!IsWindowAnchor)
            {
                Listener_ChangeDisplayModeEvent(this, new ChangeDisplayModeEventArgs() { DisplayMode = KeyboardDisplayMode.AlwaysShow });
            }
            else
            {
                Listener_ChangeDisplayModeEvent(this, new ChangeDisplayModeEventArgs() { DisplayMode = KeyboardDisplayMode.Auto });
            }
        }

        private void OnCloseWinClick()
        {
            if (Visiable == Visibility.Visible)
            {
                Visiable = Visibility.Hidden;
            }

            //若是总是显示模式，则设置为自动模式
            if (_appConfig.KBDisplayMode == KeyboardDisplayMode.AlwaysShow)
            {
                // Written directly rather than through the display-mode handler, so visibility is
                // not touched again; AlwaysHide is left unchanged.
                _appConfig.KBDisplayMode = KeyboardDisplayMode.Auto;
                ChangeAnchorByDisplayMode(_appConfig.KBDisplayMode);
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
