/*
 * Keeps the conversation log for the chat message window. Text from OnChangeText is recorded only
 * while the active window is named ChatMessageWindow. Each line is wrapped in a single-piece
 * ChatData, appended to a list capped at maxChat and forwarded to chatMessageWindow.AddRow. The
 * list is written and read as a version, a count and then each ChatData's own block.
 */
using Utage;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;


public class ChatDataManager : MonoBehaviour, IAdvSaveData, IBinaryIO{
	public AdvEngine engine;
	public AdvChatMessageWindow chatMessageWindow;

	const int Version = 0;
	[SerializeField]
	int maxChat = int.MaxValue;
	public int MaxChat { get { return maxChat; } }

	//会話のリスト
	List<ChatData> chatlist = new List<ChatData>();
	public List<ChatData> ChatList { get { return chatlist; } }

	//１行追加
	void AddChat(ChatData chatData)
	{
		chatlist.Add(chatData);
		//保持データ数が最大を超えていたら、古いデータを消す
		if (chatlist.Count > maxChat)
		{
			// Only one entry is removed per add, which keeps the oldest-first order. With the
			// default of int.MaxValue, nothing is ever dropped.
			chatlist.RemoveAt(0);
		}
	}

	//テキストが変わった
	public void OnChangeText(AdvPage advPage)
	{
		if (advPage.CurrentTextDataInPage != null)
		{
			AddChatData(advPage.CurrentTextDataInPage, advPage.CharacterInfo);
		}
	}

	//コマンドデータから会話データを追加する
	public void AddChatData(AdvCommandText command, AdvCharacterInfo characterInfo)
	{
        if (engine.MessageWindowManager.CurrentWindow.Name.Equals("ChatMessageWindow"))
		{
			ChatData chatData = new ChatData();
			chatData.AddData(command, characterInfo);
			AddChat(chatData);
			chatMessageWindow.AddRow(chatData, false);
        }
    }

	public string SaveKey { get { return "ChatDataManager"; } }
	//ログをクリア
	public void OnClear()
	{
		chatlist.Clear();
	}

	//セーブデータの書き出し
	public void OnWrite(BinaryWriter writer)
	{
		writer.Write(Version);
		writer.Write(ChatList.Count);
		foreach (ChatData chatData in ChatList)
		{
			chatData.Write(writer);
		}
	}
	//セーブデータの読み込み
	public void OnRead(BinaryReader reader)
	{
		int version = reader.ReadInt32();
		if (version == Version)
		{
			int countChat = reader.ReadInt32();
			for (int i = 0; i < countChat; ++i)
			{
				ChatData chatData = new ChatData();
				chatData.Read(reader);
				// Entries that come back with no pieces, such as ones whose version did not match,
				// are not added.
				if (!chatData.IsEmpty)
				{
					AddChat(chatData);
				}
			}
		}
		else
		{
			Debug.LogError(LanguageErrorMsg.LocalizeTextFormat(ErrorMsg.UnknownVersion, version));
		}
	}
}
