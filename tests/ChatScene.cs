/*
 * Builds a complete chat test scene in code and gives tests short ways to drive it. The
 * constructor resets the World, then fills inactive holders: cell and time view templates, an
 * engine root with selection, chat and call data managers and a message window manager, chat and
 * call windows that each own a MultipleScroll, and a selection UI with three list views and three
 * item prefabs. The engine root and the selection UI are activated only once every field is set.
 * After that the constructor hooks the chat input to the choices being shown, puts the UI manager
 * into its show state and runs one frame. Say and Current feed the engine, and View finds the live
 * cell that shows a given data row.
 */
using System.Collections.Generic;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Utage;

namespace Tests
{
    // What the Tanling scene holds for the chat and call windows and the choices, after its first frame.
    public class ChatScene
    {
        /// <summary>
        /// The engine component on the root; the data managers and the selection manager are added
        /// to the same GameObject, so the engine's accessors used by the tests reach them there.
        /// </summary>
        public AdvEngine Engine;
        public AdvChatMessageWindow Chat;
        public AdvCallMessageWindow Call;
        public AdvUguiSelectionManagerEx Choices;

        // Hidden: both windows start inactive, so no frame runs on them before the script shows them.
        public ChatScene(int maxLog = int.MaxValue, bool hidden = false)
        {
            World.Reset();
            GameObject prefabs = new GameObject("Prefabs");
            // Inactive, so the templates added below get no Awake or Update of their own and serve
            // only as templates handed to the scrolls and the selection manager.
            prefabs.SetActive(false);
            CellView cell = Rect(prefabs, "Cell", 100).gameObject.AddComponent<CellView>();
            cell.content = Rect(cell.gameObject, "Content").gameObject.AddComponent<UguiNovelText>();
            ChatTimeView time = Rect(prefabs, "Time").gameObject.AddComponent<ChatTimeView>();
            time.content = Rect(time.gameObject, "Content", 40).gameObject.AddComponent<UguiNovelText>();
            // The time view sizes from this text rect plus 8 above and 8 below; with the 40-high
            // content that gives the 56 that ChatTest expects for a time row.
            time.textRectTransform = (RectTransform)time.content.transform;
            time.textBuffer = new RectOffset(0, 0, 8, 8);

            GameObject root = new GameObject("AdvEngine");
            // Kept inactive until the components and window fields below are wired, so none of
            // them wakes up with unset references; it is switched on near the end.
            root.SetActive(false);
            Engine = root.AddComponent<AdvEngine>();
            root.AddComponent<AdvSelectionManagerEx>();
            // The limits are serialized fields the scene sets.
            typeof(ChatDataManager).GetField("maxChat", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root.AddComponent<ChatDataManager>(), maxLog);
            // With the default int.MaxValue nothing is trimmed; ChatTest passes 2 and then sees
            // only the last two log entries kept.
            typeof(CallDataManager).GetField("maxCall", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root.AddComponent<CallDataManager>(), maxLog);
            GameObject windows = Rect(root, "MessageWindowManager").gameObject;
            windows.AddComponent<AdvMessageWindowManager>();

            GameObject chat = Rect(windows, "ChatMessageWindow").gameObject;
            Chat = chat.AddComponent<AdvChatMessageWindow>();
            Chat.isFirst = true;
            Chat.rootChildren = Rect(chat, "Root").gameObject;
            // Both windows get separate scrolls built from the same cell and time templates.
            Chat.multipleScroll = Scroll(Chat.rootChildren, cell, time);
            Chat.window = Rect(chat, "Window");
            // The 300 height is the y the chat window slides up to while choices show in ChatTest.
            Chat.selection = Rect(chat, "Selection", 300);
            Chat.input = Rect(chat, "Input", 60).gameObject;
            Chat.inputButton = Chat.input.AddComponent<Button>();
            Chat.inputText = Rect(Chat.input, "Text").gameObject.AddComponent<Text>();
            Chat.send = Rect(chat, "Send").gameObject;
            Chat.sendButton = Chat.send.AddComponent<Button>();

            GameObject call = Rect(windows, "CallMessageWindow").gameObject;
            Call = call.AddComponent<AdvCallMessageWindow>();
            Call.rootChildren = Rect(call, "Root").gameObject;
            Call.multipleScroll = Scroll(Call.rootChildren, cell, time);
            Call.caller = Rect(call, "Caller").gameObject.AddComponent<Text>();
            Call.calling = Rect(call, "Calling").gameObject.AddComponent<Text>();
            // Set after all wiring, so hidden true leaves both windows never enabled until
            // something activates them.
            chat.SetActive(!hidden);
            call.SetActive(!hidden);

            GameObject ui = new GameObject("SelectionManager");
            // Same reason as the engine root: it stays off until its lists and prefabs are
            // assigned.
            ui.SetActive(false);
            Choices = ui.AddComponent<AdvUguiSelectionManagerEx>();
            Choices.selectedColorMode = AdvUguiSelectionManager.SelectedColorMode.Change;
            Choices.selectionObject = Rect(ui, "List").gameObject;
            Choices.chatSelectionObject = Rect(ui, "ChatList").gameObject;
            Choices.callSelectionObject = Rect(ui, "CallList").gameObject;
            // Each of the three lists gets a UguiListView to lay out the items placed in it.
            foreach (GameObject list in new[] { Choices.selectionObject, Choices.chatSelectionObject, Choices.callSelectionObject })
            {
                list.AddComponent<UguiListView>();
            }
            // The GameObject names "Selection", "Chat" and "Call" are what the prefab argument of
            // AddSelection matches; ChoiceTest shows that an unmatched name such as "Nope" logs an
            // error.
            Choices.PrefabList.Add(Item<AdvUguiSelectionEx>(prefabs, "Selection"));
            Choices.PrefabList.Add(Item<AdvUguiSelectionChat>(prefabs, "Chat"));
            Choices.PrefabList.Add(Item<AdvUguiSelectionCall>(prefabs, "Call"));

            // The engine root goes live before the selection UI.
            root.SetActive(true);
            ui.SetActive(true);
            // Runs the chat window's ActiveInputButton each time the selection manager begins
            // showing choices.
            Engine.SelectionManager.OnBeginShow.AddListener(Chat.ActiveInputButton);
            Engine.UiManager.Status = AdvUiManager.StatusType.Show;
            Engine.UiManager.IsShowingMessageWindow = true;
            // One frame lets the newly enabled components run their first update before any test
            // acts.
            Host.Frame();
        }

        public void Say(string text, string character = null)
        {
            // A one-column row whose "Text" cell becomes the spoken line; its prefix, such as
            // "theirs:", picks the chat row kind.
            AdvCommandText command = new AdvCommandText(new StringGridRow(new Dictionary<string, string> { { "Text", text } }));
            // Without a character no info is passed; otherwise the one name fills both of the
            // first two info arguments.
            Engine.Page.ShowText(command, character == null ? null : new AdvCharacterInfo(character, character, null));
        }

        public void Current(string window)
        {
            // The window is picked by name, which must match the GameObject names built above,
            // such as "ChatMessageWindow".
            Engine.MessageWindowManager.ChangeCurrentWindow(window);
        }

        /// <summary>
        /// Searches every CellView under the scroll, including inactive ones, and returns the first
        /// one in use whose dataIndex is the row, or null when none shows it.
        /// </summary>
        public static CellView View(MultipleScroll scroll, int row)
        {
            foreach (CellView view in scroll.GetComponentsInChildren<CellView>(true))
            {
                // The view's own active flag is checked rather than its GameObject state, so a
                // recycled view is skipped even if its GameObject is still present.
                if (view.active && view.dataIndex == row)
                {
                    return view;
                }
            }
            return null;
        }

        static RectTransform Rect(GameObject parent, string name, float height = 0)
        {
            GameObject go = new GameObject(name);
            RectTransform rect = go.AddComponent<RectTransform>();
            // Width 0 and the given height; the scroll and the item sizes in the tests rest on
            // these heights.
            rect.sizeDelta = new Vector2(0, height);
            // worldPositionStays false keeps the local size and position just set rather than
            // adjusting them to the parent.
            go.transform.SetParent(parent.transform, false);
            return rect;
        }

        static MultipleScroll Scroll(GameObject parent, CellView cell, ChatTimeView time)
        {
            // A 1000-high viewport gives the scroller room to lay out the first rows at once.
            GameObject go = Rect(parent, "Scroll", 1000).gameObject;
            MultipleScroll scroll = go.AddComponent<MultipleScroll>();
            scroll.scroller = go.AddComponent<EnhancedScroller>();
            // Every message kind shares the one cell template, so tests tell rows apart by data
            // type and text, not by prefab.
            scroll.theirsCellViewPrefab = scroll.mineCellViewPrefab = scroll.theirsAudioCellViewPrefab = cell;
            scroll.firstCellViewPrefab = scroll.contentCellViewPrefab = scroll.endCellViewPrefab = cell;
            scroll.timeCellViewPrefab = time;
            return scroll;
        }

        static GameObject Item<T>(GameObject parent, string name) where T : AdvUguiSelection
        {
            GameObject go = Rect(parent, name, 50).gameObject;
            go.AddComponent<Button>();
            // Each item is 50 high, has a Button for taps, and has a Text child assigned as the
            // selection's label.
            go.AddComponent<T>().text = Rect(go, "Text").gameObject.AddComponent<Text>();
            return go;
        }
    }
}
