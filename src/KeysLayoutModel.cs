using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace TouchKeyBoard
{
    /// <summary>
    /// The keyboard's keys, row by row, read from ./config/KeysLayout.json. Each key's own
    /// NormalDisplay and NormalKeyMap are remembered, so the labels can follow the modifiers and
    /// come back when they go off.
    /// </summary>
    public class KeysLayoutModel
    {
        private string _keysLayoutFileName = "./config/KeysLayout.json";
        private Dictionary<KeyInfo, KeyInfo> _normalKeys = new Dictionary<KeyInfo, KeyInfo>();

        public List<List<KeyInfo>> KeysRows { set; get; }

        public KeysLayoutModel()
        {
            KeysRows = JsonConvert.DeserializeObject<List<List<KeyInfo>>>(File.ReadAllText(_keysLayoutFileName));
            foreach (List<KeyInfo> row in KeysRows)
            {
                foreach (KeyInfo key in row)
                {
                    _normalKeys[key] = new KeyInfo() { NormalDisplay = key.NormalDisplay, NormalKeyMap = key.NormalKeyMap };
                }
            }
        }

        /// <summary>
        /// Fn gives the Fn label and key; else Shift, or CapsLock on a character key, gives the
        /// Shift label; else the key's own values.
        /// </summary>
        public void ApplySpecialKeyStatus(SpecialKeyStatusChangedEventArgs status)
        {
            foreach (KeyValuePair<KeyInfo, KeyInfo> pair in _normalKeys)
            {
                KeyInfo key = pair.Key;
                if (status.IsFnOn && key.FnDisplay != null)
                {
                    key.NormalDisplay = key.FnDisplay;
                    key.NormalKeyMap = key.FnKeyMap;
                }
                else if ((status.IsShiftOn || (status.IsCapsLockOn && key.IsCharacter == "true")) && key.ShiftDisplay != null)
                {
                    key.NormalDisplay = key.ShiftDisplay;
                    key.NormalKeyMap = pair.Value.NormalKeyMap;
                }
                else
                {
                    key.NormalDisplay = pair.Value.NormalDisplay;
                    key.NormalKeyMap = pair.Value.NormalKeyMap;
                }
            }
        }
    }
}
