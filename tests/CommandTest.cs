/*
 * Runs UI and log commands through Utage message commands. Row builds a script row from up to
 * three arguments, and Send runs an AdvCommandSendMessage with it on a target and checks that it
 * never waits. The first fact wires CommandSendUIMessage by hand and uses it to show, change and
 * hide the lucky and trust meters. It then has the view opening restore them from saved flags and
 * round-trips typed values through SaveValue and LoadValue. The second fact sends design events to
 * SendLogEvent by name and carries its ad flag through an engine save and load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class CommandTest
    {
        static StringGridRow Row(string arg1, string arg2 = "", string arg3 = "")
        {
            // Arg1 names the message, while Arg2 and Arg3 carry the command's values, with empty
            // strings for any not given.
            return new StringGridRow(new Dictionary<string, string> { { "Arg1", arg1 }, { "Arg2", arg2 }, { "Arg3", arg3 } });
        }

        static void Send(GameObject target, string name, string arg2 = "", string arg3 = "")
        {
            AdvCommandSendMessage command = new AdvCommandSendMessage(Row(name, arg2, arg3));
            command.Execute(target);
            // The name is passed as the assert message, so a failure shows which command waited.
            Assert.False(command.IsWait, name);
        }

        [Fact]
        public void UiCommandsDriveTheMetersAndKeepValues()
        {
            World.Reset();
            // The parameters are taken from a bare engine created on its own GameObject.
            AdvParamManager param = new GameObject("AdvEngine").AddComponent<AdvEngine>().Param;
            GameObject go = new GameObject("UI");
            // Inactive until every field is assigned, then one frame lets it start.
            go.SetActive(false);
            CommandSendUIMessage ui = go.AddComponent<CommandSendUIMessage>();
            ui.engine = param.GetComponent<AdvEngine>();
            ui.lucky = new GameObject("Lucky").AddComponent<CanvasGroup>();
            ui.trust = new GameObject("Trust").AddComponent<CanvasGroup>();
            ui.lucky.gameObject.SetActive(false);
            ui.trust.gameObject.SetActive(false);
            ui.luckyText = new GameObject("LuckyText").AddComponent<Text>();
            ui.trustSlider = new GameObject("TrustSlider").AddComponent<Slider>();
            // A maximum of 10 for the trust slider.
            ui.trustSlider.maxValue = 10;
            ui.uguiView = new GameObject("View").AddComponent<UguiView>();
            go.SetActive(true);
            Host.Frame();
            param.SetParameter("lucky", 3);
            param.SetParameter("trust", 5);

            Send(go, "ShowLucky");
            // One frame after ShowLucky, the meter is active and shows the lucky value of 3.
            Host.Frame();
            Assert.True(ui.lucky.gameObject.activeSelf);
            Assert.Equal("3", ui.luckyText.text);
            Send(go, "UseLucky");
            Assert.Equal("2", ui.luckyText.text);
            Send(go, "AddLucky");
            Send(go, "HideLucky");
            // AddLucky's change shows in the text once the 95 frames of the hide have run, and the
            // meter is then inactive.
            Host.RunUntil(() => false, 95);
            Assert.Equal("4", ui.luckyText.text);
            Assert.False(ui.lucky.gameObject.activeSelf);

            Send(go, "ShowTrust");
            Host.Frame();
            Assert.True(ui.trust.gameObject.activeSelf);
            Assert.Equal(5, ui.trustSlider.value);
            // Each trust step starts from the value the previous one left on the slider.
            Send(go, "UseTrust", "2");
            Assert.Equal(3, ui.trustSlider.value);
            Send(go, "UseTrust", "x");
            Assert.Equal(4, ui.trustSlider.value);
            Send(go, "AddTrust", "3");
            Assert.Equal(8, ui.trustSlider.value);
            Send(go, "AddTrust");
            Assert.Equal(6, ui.trustSlider.value);
            Send(go, "HideTrust");
            Host.RunUntil(() => false, 95);
            Assert.False(ui.trust.gameObject.activeSelf);

            // The view opening brings back what slucky and strust say.
            param.SetParameter("slucky", true);
            param.SetParameter("strust", true);
            // Opening the view shows each meter whose flag is true.
            ui.uguiView.Open();
            Host.Frame();
            Assert.True(ui.lucky.gameObject.activeSelf);
            Assert.True(ui.trust.gameObject.activeSelf);
            param.SetParameter("strust", false);
            // With strust now false, the next opening hides the trust meter after its fade while
            // leaving the lucky meter shown.
            ui.uguiView.Open();
            Host.RunUntil(() => false, 95);
            Assert.True(ui.lucky.gameObject.activeSelf);
            Assert.False(ui.trust.gameObject.activeSelf);

            object[] values = { 7, 1.5f, "hi", true };
            object[] others = { 1, 0f, "", false };
            string[] types = { "Int", "float", "string", "bool" };
            // For each type name: save the value, overwrite the parameter, then load it back and
            // expect the original.
            for (int i = 0; i < 4; i++)
            {
                param.SetParameter("v" + i, values[i]);
                Send(go, "SaveValue", types[i], "v" + i);
                param.SetParameter("v" + i, others[i]);
                Send(go, "LoadValue", types[i], "v" + i);
                Assert.Equal(values[i], param.GetParameter("v" + i));
            }
            // "none" is not a parameter, so only the missing-key warning comes out; "long" is not
            // a handled type name for either save or load.
            Send(go, "SaveValue", "int", "none");
            Send(go, "SaveValue", "long", "v0");
            Send(go, "LoadValue", "long", "v0");
            Assert.Contains("Warning: There is no [key:none]", World.Logs);
            Assert.Contains("Warning: Save unknown type!", World.Logs);
            Assert.Contains("Warning: Load unknown type!", World.Logs);
        }

        [Fact]
        public void DesignEventsAndTheAdFlagThroughASave()
        {
            World.Reset();
            AdvEngine engine = new GameObject("AdvEngine").AddComponent<AdvEngine>();
            GameObject go = new GameObject("SendLogEvent");
            // Placed under the engine; the save round trip below shows that the engine's save
            // carries its flag.
            go.transform.SetParent(engine.transform);
            SendLogEvent log = go.AddComponent<SendLogEvent>();
            Host.Frame();

            new AdvCommandSendMessageByName(Row("SendLogEvent", "DesignEvent", "Ad:Open")).Execute();
            // Without a third argument the event is logged as "Game:Null".
            new AdvCommandSendMessageByName(Row("SendLogEvent", "DesignEvent")).Execute();
            Assert.Contains("Log: GameAnalytics: NewDesignEvent Ad:Open", World.Logs);
            Assert.Contains("Log: GameAnalytics: NewDesignEvent Game:Null", World.Logs);

            log.isAdOpen = true;
            byte[] save = engine.WriteSaveData();
            // OnClear resets the flag, so only the load can bring it back.
            log.OnClear();
            Assert.False(log.isAdOpen);
            engine.ReadSaveData(save);
            Assert.True(log.isAdOpen);
        }
    }
}
