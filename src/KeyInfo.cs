/*
 * Holds the data for one keyboard key: display text and key mappings for normal, shift and Fn
 * modes, plus a mode, an image name and a character flag. Only NormalDisplay and NormalKeyMap
 * raise PropertyChanged, so bindings refresh only when those two change.
 */
using System.ComponentModel;

namespace TouchKeyBoard
{
    public class KeyInfo : INotifyPropertyChanged
    {
        public string KeyName { get; set; }
        public string NormalDisplay { 
            get { return _normalDisplay; }
            set { _normalDisplay = value; NotifyPropertyChanged("NormalDisplay"); }
        }
        public string NormalKeyMap { 
            get { return _normalKeyMap; }
            set { _normalKeyMap = value; NotifyPropertyChanged("NormalKeyMap"); }
        }
        public string ShiftDisplay { get; set; }
        public string KeyMode { get; set; }
        public string FnDisplay { get; set; }
        public string FnKeyMap { get; set; }
        public string IsCharacter { get; set; }
        public string ImageName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise passes this key and the property
        /// name to the handlers.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Both backing fields start as empty strings, so the getters return "" rather than null
        /// before any value is set.
        /// </summary>
        private string _normalDisplay = "";
        private string _normalKeyMap = "";
    }
}
