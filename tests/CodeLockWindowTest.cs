/*
 * Drives CodeLockWindow through its named buttons to check digit entry, the count of tries and
 * closing. Press maps each character to a button, with '<' standing for "return". The window is
 * opened with a parameter name and a code; the display shows the digits spaced, followed by "_"
 * until six are entered. A wrong code lowers the named parameter, clears the entry and fades an
 * error in and out. The window closes when the count runs out or when the right code is entered,
 * leaving the count as it was in that second case.
 */
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class CodeLockWindowTest
    {
        private static void Press(CodeLockWindow window, string buttons)
        {
            foreach (char c in buttons)
            {
                // '<' presses the button named "return"; any other character presses the button
                // named by that digit.
                window.GetUIComponent<Button>(c == '<' ? "return" : c.ToString()).onClick.Invoke();
            }
        }

        [Fact]
        public void DigitsConfirmTriesAndClose()
        {
            World.Boot();
            AdvEngine engine = ResourceModule.engine;
            engine.Param.SetParameter("tries", 2);
            // The argument is the name of the tries parameter and the code, separated by a comma.
            CodeLockWindow window = World.Open<CodeLockWindow>("tries,123456");
            Text code = window.GetUIComponent<Text>("code");
            Button confirm = window.GetUIComponent<Button>("confirm");
            GameObject error = window.GetUIObject("error");
            Assert.Equal("_", code.text);
            Assert.False(error.activeSelf);

            Press(window, "12");
            Assert.Equal("1 2 _", code.text);
            Press(window, "<");
            Assert.Equal("1 _", code.text);
            // A backspace with nothing entered leaves the display at "_".
            Press(window, "<<");
            Assert.Equal("_", code.text);
            Press(window, "65432");
            Assert.False(confirm.interactable);
            // The seventh digit, 7, is ignored, because entry stops at six; confirm turns on only
            // at six digits.
            Press(window, "17");
            Assert.Equal("6 5 4 3 2 1", code.text);
            Assert.True(confirm.interactable);

            confirm.onClick.Invoke();
            // The wrong code takes the tries from 2 to 1.
            Assert.Equal(1, engine.Param.GetParameterInt("tries"));
            Assert.Equal("_", code.text);
            Assert.False(confirm.interactable);
            Assert.True(error.activeSelf);
            // The error stays fully shown after 15 frames and has faded to 0 by 60 frames later;
            // the window stays open and the input trigger is not set.
            Host.RunUntil(() => false, 15);
            Assert.Equal(1f, error.GetComponent<CanvasGroup>().alpha);
            Host.RunUntil(() => false, 60);
            Assert.Equal(0f, error.GetComponent<CanvasGroup>().alpha);
            Assert.False(engine.UiManager.IsInputTrigCustom);

            Press(window, "111111");
            confirm.onClick.Invoke();
            Host.Frame();
            // The second wrong code takes the tries to 0, which closes the window and sets
            // IsInputTrigCustom.
            Assert.Equal(0, engine.Param.GetParameterInt("tries"));
            Assert.True(engine.UiManager.IsInputTrigCustom);
            Assert.Null(World.UI.GetUI<CodeLockWindow>());

            // Reopened from the pool, with the buttons wired once again.
            engine.UiManager.IsInputTrigCustom = false;
            engine.Param.SetParameterInt("tries", 3);
            window = World.Open<CodeLockWindow>("tries,123456");
            Press(window, "123456");
            Assert.Equal("1 2 3 4 5 6", window.GetUIComponent<Text>("code").text);
            window.GetUIComponent<Button>("confirm").onClick.Invoke();
            Host.Frame();
            // The right code leaves the tries at 3 and closes the window.
            Assert.Equal(3, engine.Param.GetParameterInt("tries"));
            Assert.True(engine.UiManager.IsInputTrigCustom);
            Assert.Null(World.UI.GetUI<CodeLockWindow>());
        }
    }
}
