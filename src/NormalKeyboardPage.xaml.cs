/*
 * Keeps the Shift, Ctrl, Alt, CapsLock and Fn flags for the page and turns each key click into a
 * flag toggle, a layout switch, or a key press sent through WinApi.SendKey. After a toggle or a
 * key press, the same status object goes to KeysLayoutModel.ApplySpecialKeyStatus so the bound
 * labels follow the flags. Two Messenger messages from elsewhere reset the flags and enable the
 * Language key; until the second one arrives, the Language key does nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TouchKeyBoard
{
    /// <summary>
    /// Shows the keys of KeysLayoutModel. The modifier keys only toggle their flags here; any
    /// other key is sent to the focused program with the modifiers that are on.
    /// </summary>
    public partial class NormalKeyboardPage : Page
    {
        private KeysLayoutModel _keysLayoutModel = new KeysLayoutModel();
        /// <summary>
        /// One status object is shared by clicks and resets; CapsLock persists across key presses,
        /// while the other four are cleared after each press.
        /// </summary>
        private SpecialKeyStatusChangedEventArgs _specialKeyStatus = new SpecialKeyStatusChangedEventArgs();
        private bool _canChangeIMELanguage = false;

        public NormalKeyboardPage()
        {
            InitializeComponent();
            DataContext = _keysLayoutModel;
            // A handler only receives messages sent with the same token.
            Messenger.Default.Register<bool>(this, InnerMessageDefine.MSG_CLEAR_SPERIALKEY_STATUS, OnClearSpecialKeyStatus);
            Messenger.Default.Register<bool>(this, InnerMessageDefine.MSG_SET_IMELanguageEditable, OnSetIMELanguageEditable);
        }

        private void OnClearSpecialKeyStatus(bool isClear)
        {
            // The bool carried by the message is not read, so any such message turns all five
            // flags off, CapsLock included, and restores each key's normal label and key.
            _specialKeyStatus = new SpecialKeyStatusChangedEventArgs();
            _keysLayoutModel.ApplySpecialKeyStatus(_specialKeyStatus);
        }

        private void OnSetIMELanguageEditable(bool canChangeIMELanguage)
        {
            _canChangeIMELanguage = canChangeIMELanguage;
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            KeyInfo key = (KeyInfo)((Button)sender).DataContext;
            // Enum.IsDefined matches the exact member name, so a modifier key's KeyName must spell
            // a SpecialKeysDefine name; a toggle sends nothing to the focused program.
            if (Enum.IsDefined(typeof(SpecialKeysDefine), key.KeyName))
            {
                ToggleSpecialKey((SpecialKeysDefine)Enum.Parse(typeof(SpecialKeysDefine), key.KeyName));
            }
            else if (key.KeyName == "Language")
            {
                if (!_canChangeIMELanguage)
                {
                    return;
                }
                // MainWindow switches the focused program to the 00000804 layout.
                Messenger.Default.Send<bool>(true, InnerMessageDefine.MSG_ACTIVE_WINDOW);
                // Sent with no modifiers; the flags stay as they are, and the return skips
                // relabelling.
                WinApi.SendKey(key.NormalKeyMap, false, false, false);
                return;
            }
            else
            {
                // Example: with CapsLock on and Shift off, Shift is held for a key whose
                // IsCharacter is "true" and not for any other key; with Shift on, it is held for
                // every key.
                bool isShift = _specialKeyStatus.IsShiftOn || (_specialKeyStatus.IsCapsLockOn && key.IsCharacter == "true");
                WinApi.SendKey(key.NormalKeyMap, isShift, _specialKeyStatus.IsCtrlOn, _specialKeyStatus.IsAltOn);
                // The modifiers are for one key; CapsLock stays on.
                _specialKeyStatus.IsShiftOn = false;
                _specialKeyStatus.IsCtrlOn = false;
                _specialKeyStatus.IsAltOn = false;
                // Clearing Fn as well makes the Fn labels revert after one key.
                _specialKeyStatus.IsFnOn = false;
            }
            _keysLayoutModel.ApplySpecialKeyStatus(_specialKeyStatus);
        }

        private void ToggleSpecialKey(SpecialKeysDefine specialKey)
        {
            switch (specialKey)
            {
                case SpecialKeysDefine.LShiftKey:
                case SpecialKeysDefine.RShiftKey:
                    // The left and right keys share one flag, so pressing LShift and then RShift
                    // turns Shift off again.
                    _specialKeyStatus.IsShiftOn = !_specialKeyStatus.IsShiftOn;
                    break;
                case SpecialKeysDefine.LControlKey:
                case SpecialKeysDefine.RControlKey:
                    _specialKeyStatus.IsCtrlOn = !_specialKeyStatus.IsCtrlOn;
                    break;
                case SpecialKeysDefine.LMenu:
                case SpecialKeysDefine.RMenu:
                    _specialKeyStatus.IsAltOn = !_specialKeyStatus.IsAltOn;
                    break;
                case SpecialKeysDefine.CapsLock:
                    _specialKeyStatus.IsCapsLockOn = !_specialKeyStatus.IsCapsLockOn;
                    break;
                case SpecialKeysDefine.FnKey:
                    _specialKeyStatus.IsFnOn = !_specialKeyStatus.IsFnOn;
                    break;
            }
        }
    }
}
