/*
 * Checks that each ApplySpecialKeyStatus call relabels keys from only the flags it is given,
 * replacing the earlier modifier state rather than adding to it.
 */
using System.Linq;
using Xunit;

namespace TouchKeyBoard.Tests
{
    /// <summary>
    /// Runs on the shipped config/KeysLayout.json, copied beside the tests.
    /// </summary>
    public class KeysLayoutModelTests
    {
        [Fact]
        public void LabelsAndKeyMapsFollowTheModifiers()
        {
            KeysLayoutModel model = new KeysLayoutModel();
            // Single throws unless the layout has exactly one key with this name.
            KeyInfo one = model.KeysRows.SelectMany(row => row).Single(key => key.KeyName == "D1");
            KeyInfo a = model.KeysRows.SelectMany(row => row).Single(key => key.KeyName == "A");

            model.ApplySpecialKeyStatus(new SpecialKeyStatusChangedEventArgs() { IsShiftOn = true });
            // Shift changes the digit's label but not its key map.
            Assert.Equal(("!", "D1", "A"), (one.NormalDisplay, one.NormalKeyMap, a.NormalDisplay));

            model.ApplySpecialKeyStatus(new SpecialKeyStatusChangedEventArgs() { IsCapsLockOn = true });
            Assert.Equal(("1", "A"), (one.NormalDisplay, a.NormalDisplay));

            model.ApplySpecialKeyStatus(new SpecialKeyStatusChangedEventArgs() { IsFnOn = true, IsShiftOn = true });
            // Fn switches the key map too, and its label wins over Shift's "!".
            Assert.Equal(("F1", "F1", "A"), (one.NormalDisplay, one.NormalKeyMap, a.NormalDisplay));

            model.ApplySpecialKeyStatus(new SpecialKeyStatusChangedEventArgs());
            // With every flag cleared, letter labels return to lower case while key maps stay
            // upper case.
            Assert.Equal(("1", "D1", "a", "A"), (one.NormalDisplay, one.NormalKeyMap, a.NormalDisplay, a.NormalKeyMap));
        }
    }
}
