/*
 * Checks how AdvUguiSelectionManagerEx places choices by prefab name and how each kind is picked.
 * Chat choices fill the chat input when tapped and are picked by the send button. A call choice is
 * picked on tap and puts its text in the caller field. Plain choices go into the main list, where
 * a lucky choice is disabled when its condition is false and a choice picked earlier takes the
 * selected colour. The second fact shows that send does nothing without a tap, and that a plain
 * item given a position while in chat is placed on the manager itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

namespace Tests
{
    public class ChoiceTest
    {
        [Fact]
        public void ChoicesBuildPerWindowAndSelectOnTapOrSend()
        {
            ChatScene s = new ChatScene();
            // The cast gives access to AddLuckySelection, used further down.
            AdvSelectionManagerEx selections = (AdvSelectionManagerEx)s.Engine.SelectionManager;
            s.Current("ChatMessageWindow");
            selections.AddSelection("a", "Yes", null, "Chat", null, null, null);
            selections.AddSelection("b", "No", null, "Chat", null, null, null);
            selections.Show();
            // Visible and interactable while the chat choices show, faded to 0 after the pick.
            CanvasGroup group = s.Choices.GetComponent<CanvasGroup>();
            Assert.Equal(2, s.Choices.ChatItems.Count);
            Assert.Equal(1, group.alpha);
            Assert.True(group.interactable);
            AdvUguiSelectionChat no = s.Choices.ChatItems[1].GetComponent<AdvUguiSelectionChat>();
            // Tapping a chat choice only copies its text into the input; nothing is picked yet.
            no.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("No", s.Chat.inputText.text);
            Assert.Null(selections.Selected);
            // Send picks the choice that matches the input text, then clears the items and the
            // input.
            s.Chat.sendButton.onClick.Invoke();
            Assert.Equal("No", selections.Selected.Text);
            Assert.Empty(s.Choices.ChatItems);
            Assert.Equal("", s.Chat.inputText.text);
            Assert.Equal(0, group.alpha);

            s.Current("CallMessageWindow");
            selections.AddSelection("c", "Ben", null, "Call", null, null, null);
            selections.Show();
            // Showing a call choice writes its text into the caller field.
            Assert.Equal("Ben", s.Call.caller.text);
            s.Choices.CallItems[0].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Ben", selections.Selected.Text);
            Assert.Empty(s.Choices.CallItems);

            s.Current("MessageWindow");
            s.Engine.Param.SetParameter("luck", 5);
            // With luck 5, "luck>3" holds and "luck>9" does not; both are still listed, but only
            // the first one's button is interactable.
            selections.AddLuckySelection("d", "Lucky", new ExpressionParser("luck>3"), null, null, null, null, null);
            selections.AddLuckySelection("e", "Unlucky", new ExpressionParser("luck>9"), null, null, null, null, null);
            // Its unknown prefab logs an error, yet the choice still appears as the third item.
            selections.AddSelection("b", "No", null, "Nope", null, null, null);
            selections.Show();
            Assert.Contains("Error: Not found Selection Prefab : Nope", World.Logs);
            AdvUguiSelectionEx[] items = s.Choices.selectionObject.GetComponentsInChildren<AdvUguiSelectionEx>();
            Assert.Equal(new[] { "Lucky", "Unlucky", "No" }, System.Array.ConvertAll(items, item => item.text.text));
            Assert.True(items[0].GetComponent<Button>().interactable);
            Assert.False(items[1].GetComponent<Button>().interactable);
            // "No" was picked in the chat part of this test, so in Change mode it shows the
            // selected colour, while a new choice stays white.
            Assert.Equal(s.Choices.selectedColor, items[2].text.color);
            Assert.Equal(Color.white, items[0].text.color);
            items[0].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Lucky", selections.Selected.Text);
            // The items list empties at once; the GameObjects are destroyed only by the next
            // frame, where Unity's overloaded == then reports null.
            Assert.Empty(s.Choices.Items);
            Host.Frame();
            Assert.True(items[0] == null);
        }

        [Fact]
        public void SendWithoutPickAndPlacedPlainItemInChat()
        {
            ChatScene s = new ChatScene();
            AdvSelectionManager selections = s.Engine.SelectionManager;
            s.Current("ChatMessageWindow");
            selections.AddSelection("a", "Yes", null, "Chat", null, null, null);
            // A plain "Selection" item at x 10 and y 20, shown while the chat window is current.
            selections.AddSelection("b", "Later", null, "Selection", 10, 20, null);
            selections.Show();
            // No chat choice has been tapped, so the input is empty and send picks nothing.
            s.Chat.sendButton.onClick.Invoke();
            Assert.Null(selections.Selected);
            Assert.Equal(2, s.Choices.ChatItems.Count);
            GameObject placed = s.Choices.ChatItems[1];
            // The positioned item is parented to the manager's own transform, not to the chat
            // list, at the given local position.
            Assert.Equal(s.Choices.transform, placed.transform.parent);
            Assert.Equal(new Vector3(10, 20, 0), placed.transform.localPosition);
            placed.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("Later", selections.Selected.Text);
            Assert.Empty(s.Choices.ChatItems);
        }
    }
}
