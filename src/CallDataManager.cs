/*
 * Records lines shown in the call message window as a capped list of ChatData, and saves and
 * restores that list. OnChangeText passes the page's current text command and speaker to
 * AddCallData. AddCallData keeps the line only while the active window is named CallMessageWindow;
 * it wraps the line in a one-piece ChatData, stores it with AddChat and passes it to
 * callMessageWindow.AddRow.
 */
using Utage;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;


public class CallDataManager : MonoBehaviour, IAdvSaveData, IBinaryIO{
	public AdvEngine engine;
	public AdvCallMessageWindow callMessageWindow;

	const int Version = 0;
	[SerializeField]
	int maxCall = int.MaxValue;
	public int MaxCall { get { return maxCall; } }

	public string SaveKey { get { return "CallDataManager"; } }

	//呼ばれたデータのリスト
	List<ChatData> callList = new List<ChatData>();
	public List<ChatData> CallList { get { return callList; } }

	//１行追加
	void AddChat(ChatData chatData)
	{
		callList.Add(chatData);
		//保持データ数が最大を超えていたら、古いデータを消す
		if (callList.Count > maxCall)
		{
			// One entry is removed per add, so with maxCall 3 adding a fourth entry drops the
			// first and the count stays at 3.
			callList.RemoveAt(0);
		}
	}

	//テキストが変わった
	public void OnChangeText(AdvPage advPage)
	{
		if (advPage.CurrentTextDataInPage != null)
		{
			AddCallData(advPage.CurrentTextDataInPage, advPage.CharacterInfo);
		}
	}

	//コマンドデータから呼ばれたデータを追加する
	public void AddCallData(AdvCommandText command, AdvCharacterInfo characterInfo)
	{
		if (engine.MessageWindowManager.CurrentWindow.Name.Equals("CallMessageWindow"))
		{
		    ChatData chatData = new ChatData();
			chatData.AddData(command, characterInfo);
			AddChat(chatData);
            callMessageWindow.AddRow(chatData, false);
		}
    }

	//ログをクリア
	public void OnClear()
	{
		callList.Clear();
	}

	//セーブデータの書き出し
	public void OnWrite(BinaryWriter writer)
	{
		writer.Write(Version);
		writer.Write(CallList.Count);
		foreach (ChatData chatData in CallList)
		{
			chatData.Write(writer);
}
	}
	//セーブデータの読み込み
	public void OnRead(BinaryReader reader)
	{
		// The format is a version int, an entry count int, then each ChatData's own block. Entries
		// that read back with no pieces are skipped, and the rest are appended to whatever the
		// list already holds.
		int version = reader.ReadInt32();
		if (version == Version)
		{
			int countChat = reader.ReadInt32();
			for (int i = 0; i < countChat; ++i)
			{
				ChatData chatData = new ChatData();
				chatData.Read(reader);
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
