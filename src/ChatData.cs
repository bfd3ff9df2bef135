/*
 * Holds one logged message as a list of per-command pieces. Each piece captures the text, the
 * speaker label and name, the voice file and the icon file at the moment it was added. Text and
 * the Main properties derive display values from the pieces, either by joining the text or by
 * taking the first non-empty value. Write and Read store the list as a version number, a piece
 * count and six strings per piece, and Read must consume them in the order Write produced them.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;
using Utage;
using UnityEngine;


public class ChatData
{
	class ChatDataInPage
	{
		public ChatDataInPage()
		{
			Mode = string.Empty;
			ChatText = string.Empty;
			CharacterLabel = string.Empty;
			CharacterNameText = string.Empty;
			VoiceFileName = string.Empty;
			IconFileName = string.Empty;
		}

		/// <summary>
		/// Builds a piece from a text command. With a null characterInfo, the label, name and icon
		/// are all empty strings.
		/// </summary>
		public ChatDataInPage(AdvCommandText data, AdvCharacterInfo characterInfo)
		{
			Mode = string.Empty;
			ChatText = string.Empty;
			VoiceFileName = string.Empty;

			if (characterInfo != null)
			{
				CharacterLabel = characterInfo.Label;
				CharacterNameText = characterInfo.LocalizeNameText;
			}
			else
			{
				CharacterLabel = string.Empty;
				CharacterNameText = string.Empty;
			}

			//通常テキスト
			ChatText = TextParser.MakeLogText(data.ParseCellLocalizedText());

			if (data.VoiceFile != null) VoiceFileName = data.VoiceFile.FileName;
			else VoiceFileName = string.Empty;

			// Every link of the chain is checked, and the is test keeps the following as cast from
			// yielding null. A missing graphic, or a setting that is not character data, leaves
			// the icon empty.
			if (characterInfo != null && characterInfo.Graphic != null &&
			    characterInfo.Graphic.Main != null && characterInfo.Graphic.Main.SettingData != null &&
			    characterInfo.Graphic.Main.SettingData is AdvCharacterSettingData )
			{
				AdvCharacterSettingData charaData = characterInfo.Graphic.Main.SettingData as AdvCharacterSettingData;
				IconFileName = charaData.Icon.File.FileName;
			}
			else IconFileName = string.Empty;


			//「]」なら改行を末尾に追加
			if (data.IsNextBr)
			{
				ChatText += "\n";
			}
		}

		public string Mode { get; private set; }
		public string ChatText { get; private set; }
		public string CharacterLabel { get; private set; }
		public string CharacterNameText { get; private set; }
		public string VoiceFileName { get; private set; }
		public string IconFileName { get; private set; }

		//セーブデータの書き出し
		internal void Write(BinaryWriter writer)
		{
			writer.Write(Mode);
			writer.Write(ChatText);
			writer.Write(CharacterLabel);
			writer.Write(CharacterNameText);
			writer.Write(VoiceFileName);
			writer.Write(IconFileName);
		}
		//セーブデータの読み込み
		internal void Read(BinaryReader reader, int version)
		{
			// The field order must match Write exactly, because the strings are stored one after
			// another with no tags to identify them.
			Mode = reader.ReadString();
			ChatText = reader.ReadString();
			CharacterLabel = reader.ReadString();
			CharacterNameText = reader.ReadString();
			VoiceFileName = reader.ReadString();
			IconFileName = reader.ReadString();
}
	}

	const int Version = 0;
	private List<ChatDataInPage> dataList = new List<ChatDataInPage>();

	public ChatData()
    {
    }

	//コマンドデータを追加
	internal void AddData(AdvCommandText data, AdvCharacterInfo characterInfo)
	{
		dataList.Add(new ChatDataInPage(data, characterInfo));
	}

	//空かどうか判定する
	public bool IsEmpty { get { return (dataList.Count <= 0);} }

	//テキストを生成して取得
	public string Text
	{
		get
		{
			StringBuilder builder = new StringBuilder();
			foreach (ChatDataInPage data in dataList)
			{
				builder.Append(data.ChatText);
			}
			// Pieces are joined with no separator and trailing newlines are trimmed, so the pieces
			// "A\n" and "B\n" give "A\nB".
			return builder.ToString().TrimEnd('\n');
		}
	}

	public string MainCharacterNameText
	{
		get
		{
			// Returns the name from the first piece whose name is non-empty, so a later speaker in
			// the same entry is not reported.
			foreach (ChatDataInPage data in dataList)
			{
				if (!string.IsNullOrEmpty(data.CharacterNameText))
				{
					return data.CharacterNameText;
				}
			}
			return string.Empty;
		}
	}

	public string MainVoiceFileName
	{
		get
		{
			foreach (ChatDataInPage data in dataList)
			{
				if (!string.IsNullOrEmpty(data.VoiceFileName))
				{
					return data.VoiceFileName;
				}
			}
			return string.Empty;
		}
	}

	public string MainIconFileName
	{
		get
		{
			foreach (ChatDataInPage data in dataList)
			{
				if (!string.IsNullOrEmpty(data.IconFileName))
				{
					return data.IconFileName;
				}
			}
			return string.Empty;
		}
	}

	
	//ボイスの数を取得。中に含まれるボイスファイルを探すコードで使用
	internal int CountVoice
	{
		get
		{
			int count = 0;
			foreach (ChatDataInPage data in dataList)
			{
				if (!string.IsNullOrEmpty(data.VoiceFileName))
				{
					++count;
				}
			}
			return count;
		}
	}

	public string FindCharacerLabel(string voiceFileName)
	{
		foreach (ChatDataInPage data in dataList)
		{
			// Uses an exact string comparison and returns the label of the first matching piece,
			// or an empty string when no piece matches.
			if (data.VoiceFileName == voiceFileName)
			{
				return data.CharacterLabel;
			}
		}
		return string.Empty;
	}


	#region Save&Load

	//セーブデータの書き出し
	internal void Write(BinaryWriter writer)
	{
		writer.Write(Version);
		writer.Write(dataList.Count);
		foreach (ChatDataInPage data in dataList)
		{
			data.Write(writer);
		}
	}
	//セーブデータの読み込み
	internal void Read(BinaryReader reader)
	{
		// The list is cleared first, so on an unknown version the entry ends up with no pieces.
		// IsEmpty then reports this, and the managers' OnRead skips the entry.
		dataList.Clear();
		int version = reader.ReadInt32();
		if (version == Version)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				ChatDataInPage data = new ChatDataInPage();
				data.Read(reader, version);
				dataList.Add(data);
			}
		}
		else
		{
			Debug.LogError(LanguageErrorMsg.LocalizeTextFormat(ErrorMsg.UnknownVersion, version));
		}
	}
	#endregion
}
