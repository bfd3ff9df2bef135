/*
 * Forwards scenario commands to GameAnalytics as design events, and saves one flag, isAdOpen, with
 * the Utage save data, writing a version number before it.
 */
using UnityEngine;
using System;
using System.IO;
using GameAnalyticsSDK;
using Utage;

public class SendLogEvent : MonoBehaviour, Utage.IAdvSaveData
{
	public bool isAdOpen;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public void DesignEvent(AdvCommandSendMessageByName command)
	{
		// Uses Arg3 as the event name, or "Game:Null" when the cell is empty.
		string design = command.ParseCellOptional<string>(AdvColumnName.Arg3, "Game:Null");
		GameAnalytics.NewDesignEvent(design);
	}

	#region Utage.IAdvSaveData
	public string SaveKey
	{
		get { return "SendLogEvent"; }
	}
	
	public void OnClear()
	{
		isAdOpen = false;
	}

	//データのバージョン
	const int Version = 0;

	//セーブ
	public void OnWrite(BinaryWriter writer)
	{
		writer.Write(Version);
		writer.Write(isAdOpen);
	}

	//ロード
	public void OnRead(BinaryReader reader)
	{
		int version = reader.ReadInt32();
		// On a version mismatch the flag is left unchanged and an error is logged.
		if( version == Version)
		{
			isAdOpen = reader.ReadBoolean();
		} else {
			Debug.LogError(LanguageErrorMsg.LocalizeTextFormat(ErrorMsg.UnknownVersion, version));
		}
	}
	#endregion
}
