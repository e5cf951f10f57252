using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Automation;

namespace TouchKeyBoard
{
    /// <summary>
    /// Watches the system-wide focus through UI Automation and tells whether the newly focused
    /// element takes text input.
    /// </summary>
    public static class AutomationManager
    {
        /// <summary>
        /// The white list is read once. onFocus(true) is called for a text input (Edit or
        /// Document) or a white-listed element, onFocus(false) for any other element. It runs on
        /// UI Automation's thread.
        /// </summary>
        public static AutomationFocusChangedEventHandler RegistAutomationEvent(string whiteListFileName, Action<bool> onFocus)
        {
            List<WhiteListItem> whiteList = JsonConvert.DeserializeObject<List<WhiteListItem>>(File.ReadAllText(whiteListFileName));
            AutomationFocusChangedEventHandler handler = (object sender, AutomationFocusChangedEventArgs e) =>
            {
                bool isInput = false;
                try
                {
                    isInput = IsInputElement((AutomationElement)sender, whiteList);
                }
                catch (ElementNotAvailableException)
                {
                    // The element went away before it could be read.
                }
                onFocus(isInput);
            };
            Automation.AddAutomationFocusChangedEventHandler(handler);
            return handler;
        }

        private static bool IsInputElement(AutomationElement element, List<WhiteListItem> whiteList)
        {
            AutomationElement.AutomationElementInformation info = element.Current;
            if (info.ControlType == ControlType.Edit || info.ControlType == ControlType.Document)
            {
                return true;
            }
            foreach (WhiteListItem item in whiteList)
            {
                if ((item.className == null || item.className == info.ClassName) &&
                    (item.id == null || item.id == info.AutomationId) &&
                    (item.name == null || item.name == info.Name) &&
                    (item.type == null || item.type == info.ControlType.ProgrammaticName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
