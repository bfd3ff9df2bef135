/*
 * Checks the chat window end to end with xunit facts on a ChatScene. The first fact follows a line
 * into the log and the scroll rows, then through the reveal of the line, the slide for replies and
 * the rebuild of rows after a load in three ways: on a window switch, on Refresh and on
 * reactivation. The second fact covers row kinds chosen by text prefix, trimming to a log cap, the
 * shorter slide with isSubtract, and a save stream with an unknown version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ChatTest
    {
        [Fact]
        public void ChatWindowLogsRevealsSlidesForRepliesAndRebuilds()
        {
            ChatScene s = new ChatScene();
            AdvChatMessageWindow chat = s.Chat;
            // Both lists are read again after the loads below, so the window and the manager keep
            // and mutate these same instances.
            List<CellData> rows = chat.multipleScroll.Data;
            List<ChatData> log = s.Engine.ChatDataManager.ChatList;
            s.Current("ChatMessageWindow");
            // The "theirs:" prefix makes a TheirsChatMessageData row, which follows the FirstData
            // row that opens the log.
            s.Say("theirs:Hi", "Mia");
            Assert.Equal("theirs:Hi", Assert.Single(log).Text);
            Assert.IsType<FirstData>(rows[0]);
            Assert.IsType<TheirsChatMessageData>(rows[1]);
            CellView view = ChatScene.View(chat.multipleScroll, 1);
            Assert.Equal("theirs:Hi", view.content.text);
            // After one frame the cell hides; it shows again only once the page text length
            // reaches 9, the length of "theirs:Hi".
            Host.Frame();
            Assert.False(view.gameObject.activeSelf);
            s.Engine.Page.SetTextLength(9);
            Host.Frame();
            Assert.True(view.gameObject.activeSelf);

            s.Engine.SelectionManager.AddSelection("a", "Yes", null, "Chat", null, null, null);
            s.Engine.SelectionManager.Show();
            // RunUntil reports whether the condition came true; the window rises to the
            // selection's height of 300.
            Assert.True(Host.RunUntil(() => chat.window.anchoredPosition.y == 300));
            Assert.False(chat.input.activeSelf);
            Assert.True(chat.send.activeSelf);
            s.Engine.SelectionManager.Select(s.Engine.SelectionManager.Selections[0]);
            Assert.True(Host.RunUntil(() => chat.window.anchoredPosition.y == 0 && chat.input.activeSelf));
            Assert.False(chat.send.activeSelf);

            // Saved while the log holds just one entry.
            byte[] save = s.Engine.WriteSaveData();
            s.Say("mine:Yo");
            s.Current("CallMessageWindow");
            s.Say("theirs:Elsewhere");
            // The line said while the call window is current stays out of the chat log, so the
            // count is 2: "theirs:Hi" and "mine:Yo".
            Assert.Equal(2, log.Count);
            s.Engine.ReadSaveData(save);
            Assert.Equal("theirs:Hi", Assert.Single(log).Text);
            s.Current("ChatMessageWindow");
            // FirstData plus the one loaded line.
            Assert.Equal(2, rows.Count);

            s.Say("mine:Yo");
            s.Engine.ReadSaveData(save);
            chat.Refresh();
            // Refresh right after the load still shows the three rows from before; the rebuild
            // lands on the next frame.
            Assert.Equal(3, rows.Count);
            Host.Frame();
            Assert.Equal(2, rows.Count);

            s.Say("mine:Yo");
            s.Engine.MessageWindowManager.ChangeActiveWindow("ChatMessageWindow", false);
            s.Engine.ReadSaveData(save);
            // Loading while the window is inactive leaves the rebuild to its reactivation.
            s.Engine.MessageWindowManager.ChangeActiveWindow("ChatMessageWindow", true);
            Assert.Equal(2, rows.Count);
        }

        [Fact]
        public void RowKindsTrimmingSubtractedSlideAndUnknownVersion()
        {
            // A log cap of 2.
            ChatScene s = new ChatScene(2);
            s.Current("ChatMessageWindow");
            // "MINE:" still makes a mine row, so the prefix match ignores case; "plain" has no
            // known prefix and becomes ContentData.
            foreach (string text in new[] { "theirs:a", "MINE:b", "time:12:30", "end:", "plain" })
            {
                s.Say(text);
            }
            Type[] kinds = { typeof(FirstData), typeof(TheirsChatMessageData), typeof(MineChatMessageData), typeof(ChatTimeData), typeof(EndData), typeof(ContentData) };
            Assert.Equal(kinds, s.Chat.multipleScroll.Data.ConvertAll(row => row.GetType()));
            // The time row shows what follows its kind, as high as its text and padding.
            Assert.Equal("12:30", ChatScene.View(s.Chat.multipleScroll, 3).content.text);
            // 40 of text plus 8 and 8 of padding.
            Assert.Equal(56f, s.Chat.multipleScroll.Data[3].cellSize);
            // Only the last two lines survive the cap of 2.
            Assert.Equal(new[] { "end:", "plain" }, s.Engine.ChatDataManager.ChatList.ConvertAll(data => data.Text));

            s.Chat.isSubtract = true;
            s.Engine.SelectionManager.AddSelection("a", "Yes", null, "Chat", null, null, null);
            s.Engine.SelectionManager.Show();
            // Thirty frames give the slide time to settle.
            for (int i = 0; i < 30; i++)
            {
                Host.Frame();
            }
            // With isSubtract the window stops at 240 instead of the 300 in the first fact.
            Assert.Equal(240, s.Chat.window.anchoredPosition.y);

            // A stream holding only the version number 1: nothing is read into the log, and an
            // error is logged.
            s.Engine.ChatDataManager.OnRead(new BinaryReader(new MemoryStream(BitConverter.GetBytes(1))));
            Assert.Equal(2, s.Engine.ChatDataManager.ChatList.Count);
            Assert.Contains("Error: UnknownVersion: 1", World.Logs);
        }
    }
}
