/*
 * Plays through CompassWindow, opened with the name of the charm parameter, in button mode and in
 * gyroscope mode. The toggles write the mode to PlayerPrefs "CompassMode": 1 for buttons, 0 for
 * the gyroscope. Turning the needle onto the hidden heading shows the panel and adds a VisionAura
 * to the UI camera. It also vibrates, plays sounds, and shows the charm buttons allowed by the
 * parameter. Picking a charm runs a destroy effect, removes the aura, writes the charm number to
 * the parameter and closes the window.
 */
using GarmeVio.Core;
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class CompassWindowTest
    {
        // The scene's UI camera root, as Utage's CameraManager holds it.
        private static Camera UICamera()
        {
            // A CameraRoot under the engine's CameraManager with a camera child; the window later
            // adds its VisionAura to that camera.
            GameObject root = new GameObject("UICamera", typeof(CameraRoot));
            root.transform.SetParent(ResourceModule.engine.CameraManager.transform);
            Camera camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            camera.transform.SetParent(root.transform);
            return camera;
        }

        [Fact]
        public void TurnFindTheHeadingAndChooseACharm()
        {
            World.Boot();
            AdvEngine engine = ResourceModule.engine;
            // With 13, SpiritBtn1 and SpiritBtn3 show and SpiritBtn2 stays hidden; after
            // SpiritBtn1 is picked, the parameter reads 1.
            engine.Param.SetParameter("charm", 13);
            Camera camera = UICamera();
            CompassWindow window = World.Open<CompassWindow>("charm");
            Toggle gyro = window.GetUIComponent<Toggle>("GyroToggle");
            Toggle buttons = window.GetUIComponent<Toggle>("BtnToggle");
            ButtonEventHandler left = window.GetUIComponent<ButtonEventHandler>("Left");
            ButtonEventHandler right = window.GetUIComponent<ButtonEventHandler>("Right");
            Transform pointer = window.GetUIObject("Pointer").transform;
            GameObject tip = window.GetUIObject("Tip");
            // Without a gyroscope the window starts in button mode, with the arrows shown.
            Assert.Equal(1, PlayerPrefs.GetInt("CompassMode"));
            Assert.True(buttons.isOn && !gyro.isOn && left.gameObject.activeSelf);
            // The two toggles exclude each other, hide or show the arrows, and store the mode each
            // time.
            gyro.isOn = true;
            Assert.True(!buttons.isOn && !left.gameObject.activeSelf && PlayerPrefs.GetInt("CompassMode") == 0);
            buttons.isOn = true;
            Assert.True(!gyro.isOn && right.gameObject.activeSelf && PlayerPrefs.GetInt("CompassMode") == 1);

            // The tip holds the needle until it is clicked.
            Assert.True(tip.activeSelf);
            left.OnPointerDown(null);
            Host.RunUntil(() => false, 15);
            Assert.Equal(350f, pointer.localEulerAngles.z, 1);
            tip.GetComponent<Button>().onClick.Invoke();
            Assert.False(tip.activeSelf);
            Assert.True(PlayerPrefs.HasKey("CompassTip"));

            // The hidden heading lies within 50 degrees either side of the start, 360 without a gyroscope:
            // at 50 degrees a second, 55 degrees to the left and 110 back to the right pass it.
            GameObject panel = window.GetUIObject("Panel");
            Host.RunUntil(() => panel.activeSelf, 33);
            left.OnPointerUp(null);
            right.OnPointerDown(null);
            // Holding right for 66 frames reaches the heading, and RunUntil reports that the panel
            // came up.
            Assert.True(Host.RunUntil(() => panel.activeSelf, 66));
            right.OnPointerUp(null);
            Assert.Contains("Log: Handheld.Vibrate", World.Logs);
            Assert.True(window.GetUIObject("Light").activeSelf);
            VisionAura aura = camera.GetComponent<VisionAura>();
            Assert.Equal(0.18f, aura.Twist);
            Assert.Contains(World.Logs, l => l.StartsWith("Log: PlaySe 扫描到灵体"));
            Assert.Contains(World.Logs, l => l.StartsWith("Log: PlaySe 符咒出现"));
            // The needle keeps moving after the heading is found.
            Quaternion at = pointer.localRotation;
            Host.RunUntil(() => false, 30);
            Assert.NotEqual(at, pointer.localRotation);
            Button charm1 = window.GetUIComponent<Button>("SpiritBtn1");
            Assert.True(charm1.gameObject.activeSelf && window.GetUIObject("SpiritBtn3").activeSelf);
            Assert.False(window.GetUIObject("SpiritBtn2").activeSelf);
            Assert.Equal(Vector3.one, charm1.transform.localScale);
            RawImage image1 = charm1.GetComponentInChildren<RawImage>();
            // Both shown charms use the TiltDown material; clicking one swaps its image to
            // DestroyedFX on the next frame.
            Assert.Equal("2DImageFx/ExtraShaders/TiltDown", image1.material.name);
            Assert.Equal(image1.material.name, window.GetUIObject("SpiritBtn3").GetComponentInChildren<RawImage>().material.name);

            charm1.onClick.Invoke();
            DestroyedEffect fx = charm1.GetComponent<DestroyedEffect>();
            Host.Frame();
            Assert.Equal("2DImageFx/Standard/DestroyedFX", image1.material.name);
            // Midway through, the effect is near half strength and the window is still open; after
            // 30 more frames it is at full strength, the aura is gone and the window has closed.
            Host.RunUntil(() => false, 21);
            Assert.InRange(fx.Strength, 0.4f, 0.6f);
            Assert.NotNull(World.UI.GetUI<CompassWindow>());
            Host.RunUntil(() => false, 30);
            Assert.Equal(1f, fx.Strength);
            Assert.True(aura == null);
            Assert.Equal(1, engine.Param.GetParameterInt("charm"));
            Assert.True(engine.UiManager.IsInputTrigCustom);
            Assert.Null(World.UI.GetUI<CompassWindow>());

            // The second visit keeps the saved mode, gyroscope or not, and shows no tip.
            Host.SupportsGyroscope = true;
            window = World.Open<CompassWindow>("charm");
            Assert.False(window.GetUIObject("Tip").activeSelf);
            Assert.True(window.GetUIComponent<Toggle>("BtnToggle").isOn);
        }

        [Fact]
        public void WithAGyroscopeTheDeviceTurnsTheNeedleEightTimesAsFar()
        {
            World.Boot();
            Host.SupportsGyroscope = true;
            UICamera();
            ResourceModule.engine.Param.SetParameter("charm", 2);
            // Facing 2.5 degrees, the needle starts at 20: the hidden heading lies within 330 to 70.
            Host.CompassHeading = 2.5f;
            CompassWindow window = World.Open<CompassWindow>("charm");
            // With a gyroscope and no stored mode from earlier in this fact, the window opens in
            // gyro mode with the arrows hidden.
            Assert.Equal(0, PlayerPrefs.GetInt("CompassMode"));
            Assert.True(window.GetUIComponent<Toggle>("GyroToggle").isOn);
            Assert.False(window.GetUIObject("Left").activeSelf);

            // Turned far from it while the tip is up, the needle rests at 192 and the hint fades in 5 s
            // after the last move.
            Host.CompassHeading = 24f;
            window.GetUIComponent<Button>("Tip").onClick.Invoke();
            CanvasGroup hint = window.GetUIComponent<CanvasGroup>("Hint");
            // After 130 frames the needle rests at 192 and the hint is still hidden; 80 more
            // frames bring it fully in.
            Host.RunUntil(() => false, 130);
            Assert.Equal(192f, window.GetUIObject("Pointer").transform.localEulerAngles.z, 0);
            Assert.Equal(0f, hint.alpha);
            Host.RunUntil(() => false, 80);
            Assert.Equal(1f, hint.alpha);

            // Swept two degrees a frame from 325 through north to 75, the needle passes it.
            GameObject panel = window.GetUIObject("Panel");
            // The needle angle runs from -35 to 75 in steps of 2 and stops once the panel shows.
            for (int needle = -35; needle <= 75 && !panel.activeSelf; needle += 2)
            {
                // The heading is an eighth of the needle angle, wrapped into 0 to 360 first: -35
                // gives 325, then 40.625.
                Host.CompassHeading = (needle + 360) % 360 / 8f;
                Host.Frame();
            }
            Assert.True(panel.activeSelf);
            Assert.True(window.GetUIObject("SpiritBtn2").activeSelf);
        }
    }
}
