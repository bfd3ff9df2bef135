/*
 * Drives small UI components directly, without a full boot. Each test resets the shared World,
 * builds GameObjects by hand through Make, advances time with Host.Frame, and then checks
 * positions, alphas, raised events or loaded scenes. CompassBar is followed from pole layout
 * through adding waypoints, colouring them and removing them. The input handlers are called with
 * PointerEventData in the order the engine sends them.
 */
using System.Collections.Generic;
using CALTADEX;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class ComponentTest
    {
        /// <summary>
        /// Creates a fresh GameObject with the given name and returns the one component added to
        /// it; callers reach the GameObject through that component.
        /// </summary>
        static T Make<T>(string name = "Go") where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        [Fact]
        public void CompassBarPlacesPolesAndWaypointsByAngle()
        {
            World.Reset();
            CompassBar bar = Make<RectTransform>("Bar").gameObject.AddComponent<CompassBar>();
            ((RectTransform)bar.transform).sizeDelta = new Vector2(315, 30);
            bar.player = new GameObject("Player").transform;
            // Facing east.
            bar.player.rotation = Quaternion.Euler(0, 0, -90);
            bar.container = new GameObject("Container").transform;
            CanvasGroup[] poles = new CanvasGroup[8];
            for (int i = 0; i < 8; i++)
            {
                poles[i] = Make<CanvasGroup>("Pole" + i);
            }
            bar.north = poles[0].transform;
            bar.south = poles[1].transform;
            bar.east = poles[2].transform;
            bar.west = poles[3].transform;
            bar.northEast = poles[4].transform;
            bar.northWest = poles[5].transform;
            bar.southEast = poles[6].transform;
            bar.southWest = poles[7].transform;
            Host.Frame();
            // With the player facing east, east sits at x 0 and each 45 degrees of turn moves a
            // pole 75 units. Northeast is 45 degrees to the left, so -75; north is 90 degrees
            // left, so -150; south is 90 degrees right, so 150.
            Assert.Equal(-150f, bar.north.localPosition.x, 3);
            Assert.Equal(150f, bar.south.localPosition.x, 3);
            Assert.Equal(0f, bar.east.localPosition.x, 3);
            Assert.Equal(-75f, bar.northEast.localPosition.x, 3);
            // West lies 180 degrees behind the view, so its pole is faded to alpha 0, while north,
            // still in view, stays at 1.
            Assert.Equal(0f, poles[3].alpha);
            Assert.Equal(1f, poles[0].alpha);

            Transform icon = Make<Text>("Icon").transform;
            icon.gameObject.AddComponent<CanvasGroup>();
            Transform target = new GameObject("Target").transform;
            target.position = new Vector3(1, -1, 0);
            // Waypoints are keyed by name: the first add of "a" returns true and a second add with
            // the same key returns false.
            Assert.True(bar.Add("a", new Waypoint { icon = icon, target = target }));
            Assert.False(bar.Add("a", new Waypoint { icon = icon, target = target }));
            Assert.True(bar.Add("b", new Waypoint { icon = icon, target = bar.player }, false));
            Waypoint a = bar.Get("a");
            Assert.Same(bar.container, a.obj.parent);
            Host.Frame(0.5f);
            // The target at (1,-1,0), seen from the player at the origin, lies 45 degrees right of
            // east, so the icon goes to x 75 on the same scale as the poles.
            Assert.Equal(75f, a.obj.localPosition.x, 3);
            Assert.Equal(1f, a.grp.alpha);
            // A target due west is behind the player, so its icon is faded to alpha 0; moving it
            // back east restores alpha 1 on the next frame.
            target.position = new Vector3(-1, 0, 0);
            Host.Frame();
            Assert.Equal(0f, a.grp.alpha);
            target.position = new Vector3(1, 0, 0);
            Host.Frame();
            Assert.Equal(1f, a.grp.alpha);
            Color red = new Color(1f, 0f, 0f);
            Assert.True(bar.SetColor("a", red));
            Assert.Equal(red, a.obj.GetComponent<Text>().color);
            Assert.False(bar.SetColor("c", red));

            // Remove drops the key at once, so the second Remove and Get both fail, but the icon
            // object is gone only after the next frame, since Unity destroys objects at the end of
            // a frame.
            Assert.True(bar.Remove("a"));
            Assert.False(bar.Remove("a"));
            Assert.Null(bar.Get("a"));
            Host.Frame();
            Assert.True(a.obj == null);
            Assert.Equal(1, bar.container.childCount);
            bar.Clear();
            Host.Frame();
            Assert.Null(bar.Get("b"));
            Assert.Equal(0, bar.container.childCount);
        }

        [Fact]
        public void InputHandlersRaiseTheirEvents()
        {
            World.Reset();
            List<string> events = new List<string>();
            PointerEventData data = new PointerEventData(null);
            ButtonEventHandler button = Make<ButtonEventHandler>();
            button.OnPointerDownEvent += () => events.Add("down");
            button.OnPointerUpEvent += () => events.Add("up");
            button.OnPointerDownUnityEvent = new ButtonEvent();
            button.OnPointerDownUnityEvent.AddListener(d => events.Add("unity down"));
            button.OnPointerUpUnityEvent = new ButtonEvent();
            button.OnPointerUpUnityEvent.AddListener(d => events.Add("unity up"));
            Host.Frame(1);
            button.OnPointerDown(data);
            // longHold is not yet set 0.2 s after the press but is set after 0.4 s, so its
            // threshold lies between the two; a new press clears it at once.
            Host.Frame(0.2f);
            Assert.False(button.longHold);
            Host.Frame(0.2f);
            Assert.True(button.longHold);
            button.OnPointerUp(data);
            button.OnPointerDown(data);
            Assert.False(button.longHold);
            // On each press and release the C# event is raised before its UnityEvent.
            Assert.Equal(new[] { "down", "unity down", "up", "unity up", "down", "unity down" }, events);

            events.Clear();
            ScrollRectEventHandler scroll = Make<ScrollRectEventHandler>();
            // The handlers read scroll.dragging as they run: it is already true on begin and
            // already false on end.
            scroll.OnBeginDragEvent += () => events.Add("begin " + scroll.dragging);
            scroll.OnDragEvent += () => events.Add("drag");
            scroll.OnEndDragEvent += () => events.Add("end " + scroll.dragging);
            scroll.OnBeginDrag(data);
            scroll.OnDrag(data);
            scroll.OnEndDrag(data);
            Assert.Equal(new[] { "begin True", "drag", "end False" }, events);

            // Unity's order: down, begin drag, drag, up, end drag; a tap is down and up.
            ChatMessagerEventTrigger trigger = Make<ChatMessagerEventTrigger>();
            trigger.uguiManager = Make<AdvUguiManager>();
            trigger.chatMessagerEvent = new UnityEvent();
            int count = 0;
            trigger.chatMessagerEvent.AddListener(() => count++);
            trigger.OnPointerDown(data);
            trigger.OnBeginDrag(data);
            trigger.OnDrag(data);
            trigger.OnPointerUp(data);
            trigger.OnEndDrag(data);
            // A press that turns into a drag raises chatMessagerEvent once and leaves IsInputTrig
            // unset.
            Assert.Equal(1, count);
            Assert.False(trigger.uguiManager.IsInputTrig);
            trigger.OnPointerDown(data);
            trigger.OnPointerUp(data);
            // A plain tap also raises the event once, and this time it sets IsInputTrig on the
            // uguiManager.
            Assert.Equal(2, count);
            Assert.True(trigger.uguiManager.IsInputTrig);
        }

        [Fact]
        public void ColourTextSceneKeepingAndSceneSelection()
        {
            World.Reset();
            Image image = Make<Image>();
            // The hex string gives red 00, green FF and alpha 80; 0x80 is 128, so the alpha is
            // 128/255.
            image.gameObject.AddComponent<SetColor>().SetGraphicColor("#00FF0080");
            Assert.Equal(new Color(0, 1, 0, 128 / 255f), image.color);

            Text text = Make<Text>();
            text.gameObject.AddComponent<SetUnifiedText>().unifiedText = Make<Text>();
            text.text = "one";
            Host.Frame();
            text.text = "two";
            Host.Frame();
            Assert.Equal("two", text.GetComponent<SetUnifiedText>().unifiedText.text);

            GameObject keep = null;
            // Each Host.Scenes entry is the builder run when that scene name is loaded; these
            // three only leave a GameObject named after the scene, which GameObject.Find can
            // locate.
            foreach (string scene in new[] { "Yinhun", "YinhunCustom", "Game" })
            {
                Host.Scenes[scene] = () => new GameObject(scene);
            }
            // The Menu builder stores its object in keep, so after the load GameSceneSelection can
            // be added to the object that must outlive later loads.
            Host.Scenes["Menu"] = () => keep = Make<GameObjectDontDestroyOnLoad>("Keep").gameObject;
            SceneManager.LoadScene("Menu");
            GameSceneSelection selection = keep.AddComponent<GameSceneSelection>();
            selection.OnClickNormal();
            Assert.True(keep != null);
            Assert.NotNull(GameObject.Find("Yinhun"));
            selection.OnClickCustom();
            Assert.NotNull(GameObject.Find("YinhunCustom"));
            selection.OnClickGameSelection();
            Assert.NotNull(GameObject.Find("Game"));
        }

        [Fact]
        public void AchievementViewShowsItsTitle()
        {
            World.Reset();
            AchievementView achievement = Make<AchievementView>();
            achievement.title = Make<Text>();
            achievement.SetData(new AchievementData { title = "First call" });
            Assert.Equal("First call", achievement.title.text);
        }
    }
}
