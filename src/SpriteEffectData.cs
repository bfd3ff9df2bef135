/*
 * Holds a list of sprite-effect records built from script commands and saves it to, and restores
 * it from, a binary stream. AddData appends a record parsed from a command, and RemoveData deletes
 * the first record whose parsed fields all match. Write emits a version number, a count and then
 * each record, and Read expects that same layout.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Utage;

public class SpriteEffectData
{
	//!保存バージョン
	const int Version = 0;
	/// <summary>
	/// One effect entry. Its field order in Write and Read sets the binary layout.
	/// </summary>
	public class SpriteEffectDataInPage
	{
		public AdvEffectManager.TargetType	TargetType	{ get; private set; }
		public string		Target		{ get; private set; }
		public string		ImageEffectType	{ get; private set; }
		public string		AnimationName	{ get; private set; }
		public float		Time	{ get; private set; }

		public SpriteEffectDataInPage()
		{
			TargetType = AdvEffectManager.TargetType.Default;
			ImageEffectType = string.Empty;
			AnimationName = string.Empty;
			Time = 0;
		}

		/// <summary>
		/// TargetType is always Default here, whatever the command holds. Time comes from Arg6 and
		/// is 0 when that cell is empty.
		/// </summary>
		public SpriteEffectDataInPage( AdvCommandSpriteEffectBase command)
		{
			AdvEffectManager.TargetType targetType = AdvEffectManager.TargetType.Default;
			string target = command.ParseCell< string >( AdvColumnName.Arg1 );
			string imageEffectType = command.ParseCell<string>(AdvColumnName.Arg2);
			string animationName = command.ParseCellOptional<string>(AdvColumnName.Arg3, string.Empty);
			float speed = command.ParseCellOptional<float>(AdvColumnName.Arg6, 0);

			this.TargetType = targetType;
			this.Target = target;
			this.ImageEffectType = imageEffectType;
			this.AnimationName = animationName;
			this.Time = speed;
		}

		internal void Write(BinaryWriter writer)
		{
			// The enum is written by name, so a stored value stays valid if the enum's numeric
			// order changes.
			writer.Write(TargetType.ToString());
			writer.Write(Target);
			writer.Write(ImageEffectType);
			writer.Write(AnimationName);
			writer.Write(Time);
		}

		internal void Read(BinaryReader reader, int version)
		{
			AdvEffectManager.TargetType targetType;
			// Must read fields in exactly the order Write writes them: type name, target, effect
			// type, animation name, then the float.
			if (!ParserUtil.TryParaseEnum<AdvEffectManager.TargetType>(reader.ReadString(), out targetType))
			{
				this.TargetType = AdvEffectManager.TargetType.Default;
				Debug.LogError("UNKNOWN AdvEffectManager.TargetType");
			}
			TargetType = targetType;
			Target = reader.ReadString();
			ImageEffectType = reader.ReadString();
			AnimationName = reader.ReadString();
			Time = reader.ReadSingle();
		}
	}

	//各ページのデータ
	List<SpriteEffectDataInPage> dataList = new List<SpriteEffectDataInPage>();

	internal void AddData(AdvCommandSpriteEffectBase command)
	{
		dataList.Add(new SpriteEffectDataInPage(command));
	}

	internal void RemoveData(AdvCommandSpriteEffectBase command)
	{
		AdvEffectManager.TargetType targetType = AdvEffectManager.TargetType.Default;
		string target = command.ParseCell<string>(AdvColumnName.Arg1);
		string imageEffectType = command.ParseCell<string>(AdvColumnName.Arg2);
		string animationName = command.ParseCellOptional<string>(AdvColumnName.Arg3, string.Empty);
		float speed = command.ParseCellOptional<float>(AdvColumnName.Arg6, 0);

		foreach (var data in dataList)
		{
			// Matches on all five fields, parsed the same way as in the constructor. Time is
			// compared with exact float equality.
			if (data.TargetType.Equals(targetType) && data.Target.Equals(target) && data.ImageEffectType.Equals(imageEffectType) && data.AnimationName.Equals(animationName))
			{
				if (data.Time.Equals(speed))
				{
					dataList.Remove(data);
					// The break matters because the list was just changed. Continuing the foreach
					// would throw, and only the first match is ever removed.
					break;
				}
			}
		}
	}

	/// <summary>
	/// データのリスト
	/// </summary>
	public List<SpriteEffectDataInPage> Data { get { return dataList; } }

	/// <summary>
	/// クリア
	/// </summary>
	internal void Clear()
	{
		this.dataList.Clear();
	}

	/// <summary>
	/// データを書き出し
	/// </summary>
	internal void Write( BinaryWriter writer)
	{
		// The header is the version, then the record count. Read checks this version before
		// trusting the count.
		writer.Write(Version);
		writer.Write(dataList.Count);
		foreach (var data in dataList)
		{
			data.Write(writer);
		}
	}

	/// <summary>
	/// データを読み込み
	/// </summary>
	internal void Read( BinaryReader reader)
	{
		//今までのデータをいったんクリア
		dataList.Clear();

		// An unknown version only logs an error. The list stays empty because it was already
		// cleared.
		int version = reader.ReadInt32();
		switch (version)
		{
			case Version:
				{
					int count = reader.ReadInt32();
					for (var j = 0; j < count; ++j)
					{
						var data = new SpriteEffectDataInPage();
						data.Read(reader, version);
						dataList.Add(data);
					}
				}
				break;
			default:
				Debug.LogError(LanguageErrorMsg.LocalizeTextFormat(ErrorMsg.UnknownVersion, version));
				break;
		}
	}
}
