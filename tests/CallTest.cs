/*
 * Drives a ChatScene fixture through the call message window and checks the call log, the scroll
 * rows built from it and the caller display. The first test also round-trips the engine's save
 * data. Texts said after a save are dropped when it is read back. The rows are rebuilt from the
 * restored log when the window becomes current, a frame after a read, or when the window is shown
 * again. The other tests cover windows that start hidden and the row kind that each text prefix
 * gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class CallTest
    {
        [Fact]
        public void CallWindowLogsShowsCallerAndRebuilds()
        {
            ChatScene s = new ChatScene();
            AdvCallMessageWindow call = s.Call;
            List<CellData> rows = call.multipleScroll.Data;
            List<ChatData> log = s.Engine.CallDataManager.CallList;
            // The calling indicator stays hidden until the call window has shown a line.
            Assert.False(call.calling.gameObject.activeSelf);
            s.Current("CallMessageWindow");
            s.Say("theirs:Hello", "Mia");
            s.Say("mine:Hi", "Ben");
            Assert.Equal(new[] { "theirs:Hello", "mine:Hi" }, log.ConvertAll(data => data.Text));
            // A "mine:" text becomes a MineChatMessageData row; index 1 is the second line said.
            Assert.IsType<MineChatMessageData>(rows[1]);
            Assert.Equal("mine:Hi", ChatScene.View(call.multipleScroll, 1).content.text);
            Assert.Equal("Mia", call.caller.text);
            Assert.True(call.calling.gameObject.activeSelf);
            Assert.Empty(s.Engine.ChatDataManager.ChatList);

            byte[] save = s.Engine.WriteSaveData();
            s.Say("theirs:Bye");
            s.Current("ChatMessageWindow");
            s.Say("theirs:Elsewhere");
            // Three, not four: "theirs:Elsewhere" was said with the chat window current, so only
            // "theirs:Bye" joined the call log after the save.
            Assert.Equal(3, log.Count);
            s.Engine.ReadSaveData(save);
            Assert.Equal(2, log.Count);
            s.Current("CallMessageWindow");
            // Making the call window current again rebuilds its rows from the two restored
            // entries.
            Assert.Equal(2, rows.Count);

            s.Say("theirs:Bye");
            s.Engine.ReadSaveData(save);
            call.Refresh();
            // Refresh straight after a read still shows the three rows from before it; the rebuild
            // lands on the next frame.
            Assert.Equal(3, rows.Count);
            Host.Frame();
            Assert.Equal(2, rows.Count);

            s.Say("theirs:Bye");
            s.Engine.MessageWindowManager.ChangeActiveWindow("CallMessageWindow", false);
            s.Engine.ReadSaveData(save);
            s.Engine.MessageWindowManager.ChangeActiveWindow("CallMessageWindow", true);
            // A read made while the window is hidden is picked up when the window is shown again.
            Assert.Equal(2, rows.Count);
        }

        [Fact]
        public void HiddenWindowsShownOrMadeCurrentFindTheEngineThemselves()
        {
            ChatScene s = new ChatScene(hidden: true);
            s.Current("CallMessageWindow");
            s.Engine.MessageWindowManager.ChangeActiveWindow("ChatMessageWindow", true);
            s.Say("theirs:Hi");
            Assert.Single(s.Call.multipleScroll.Data);
            Assert.True(s.Chat.gameObject.activeSelf);

            s = new ChatScene(hidden: true);
            s.Engine.MessageWindowManager.ChangeActiveWindow("CallMessageWindow", true);
            s.Current("ChatMessageWindow");
            s.Say("theirs:Hi");
            // The chat window builds two rows for this one text, against one in the call window
            // above.
            Assert.Equal(2, s.Chat.multipleScroll.Data.Count);
            Assert.True(s.Call.gameObject.activeSelf);
        }

        [Fact]
        public void RowKindsTrimmingAndUnknownVersion()
        {
            ChatScene s = new ChatScene(2);
            s.Current("CallMessageWindow");
            // "Theirs:a" still gives a theirs row, so the prefix is matched whatever its case.
            foreach (string text in new[] { "Theirs:a", "mine:b", "time:1", "end:" })
            {
                s.Say(text);
            }
            Type[] kinds = { typeof(TheirsChatMessageData), typeof(MineChatMessageData), typeof(ChatTimeData), typeof(ContentData) };
            Assert.Equal(kinds, s.Call.multipleScroll.Data.ConvertAll(row => row.GetType()));
            // With 2 given to ChatScene, the log ends holding only the last two of the four texts,
            // while the rows keep all four.
            Assert.Equal(new[] { "time:1", "end:" }, s.Engine.CallDataManager.CallList.ConvertAll(data => data.Text));

            // The stream holds only the int 3 as its version, which the reader rejects: it logs
            // UnknownVersion: 3 and leaves the log's two entries as they were.
            s.Engine.CallDataManager.OnRead(new BinaryReader(new MemoryStream(BitConverter.GetBytes(3))));
            Assert.Equal(2, s.Engine.CallDataManager.CallList.Count);
            Assert.Contains("Error: UnknownVersion: 3", World.Logs);
        }
    }
}
