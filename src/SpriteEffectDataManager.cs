/*
 * Keeps a record of open sprite effects and reapplies them to scene objects. OpenEffect and
 * CloseEffect add and remove entries in SpriteEffectData from effect commands, and OnWrite and
 * OnRead hand that same object to its own Write and Read. StartEffect walks the recorded entries
 * and finds each target object or layer by name. It then attaches the matching effect component,
 * plus an optional strength fade and an optional animation.
 */
using UnityEngine;
using System.IO;
using Utage;

public class SpriteEffectDataManager : MonoBehaviour,IAdvSaveData,IBinaryIO {

	public AdvEngine engine;
	public SpriteEffectData SpriteEffectData = new SpriteEffectData();
	public string SaveKey
	{
		get
		{
			return "SpriteEffectDataManager";
		}
	}

	public void OnClear()
	{
		SpriteEffectData.Clear();
	}

	public void OpenEffect(AdvCommandSpriteEffectBase command)
	{
		SpriteEffectData.AddData(command);
	}
    public void CloseEffect(AdvCommandSpriteEffectBase command)
    {
        SpriteEffectData.RemoveData(command);
    }
    // read
	public void OnRead(BinaryReader reader) {
        SpriteEffectData.Read(reader);
	}
    	
	public void StartEffect()
	{	

		if (SpriteEffectData.Data.Count > 0)
		{
			foreach (SpriteEffectData.SpriteEffectDataInPage data in SpriteEffectData.Data)
			{
				// A missing target is logged and skipped, so the remaining entries still start.
				GameObject target = engine.GraphicManager.FindObjectOrLayer(data.Target);
				if (target == null)
				{
					Debug.LogError(data.Target + " is not found");
					continue;
				}

				StartEffect(target, data.ImageEffectType, data.AnimationName, data.Time);
			}
		}

	}
	
	private void StartEffect(GameObject target, string imageEffectType, string animationName, float time)
	{	
		SpriteEffect spriteEffect = null;
        switch (imageEffectType)
        {
            case "Compression":
                spriteEffect = target.GetComponent<CompressionEffect>(); break;
			case "Destroyed":
				spriteEffect = target.GetComponent<DestroyedEffect>(); break;
			case "TiltDown":
				spriteEffect = target.GetComponent<TiltDownEffect>();break;
            default:
                Debug.LogError(imageEffectType + " is not find in Image effect patterns");
                return;
        }
        
        // If the target already has this effect component, nothing else is added. Calling
        // StartEffect again therefore does not stack duplicate effects, timers or animations.
        if (spriteEffect != null)
        {	
			//すでにコンポーネントを持っていたら処理しない
            return;
        }
		
		switch (imageEffectType) 
        {
            case "Compression":
                spriteEffect = target.AddComponent<CompressionEffect>(); break;
				case "Destroyed":
					spriteEffect = target.AddComponent<DestroyedEffect>(); break;
					case "TiltDown":
						spriteEffect = target.AddComponent<TiltDownEffect>();break;
					default:
						Debug.LogError(imageEffectType + " is not find in Image effect patterns");
						return;
		}
		
		bool isPlayAnimation = (!string.IsNullOrEmpty(animationName));
		
		bool isFadeEffect = (spriteEffect is IImageEffectStrength);
		// Effects that expose IImageEffectStrength get an auto-destroyed Timer whose callback sets
		// Strength to x.GetCurve(0, 1). The duration is passed through engine.Page.ToSkippedTime.
		if (isFadeEffect)
		{
			IImageEffectStrength fade = spriteEffect as IImageEffectStrength;
			Timer timer = target.gameObject.AddComponent<Timer>();
			timer.AutoDestroy = true;
			timer.StartTimer(engine.Page.ToSkippedTime(time),
				(x) => { fade.Strength = x.GetCurve(0, 1); },
				(x) => {}
			);

		}

		
		if (isPlayAnimation)
		{
			AdvAnimationData animationData = engine.DataManager.SettingDataManager.AnimationSetting.Find(animationName);
			// An unknown animation name is logged and the method returns, but the effect component
			// added above stays on the target.
			if( animationData == null )
			{
				Debug.LogError("Animation " + animationName + " is not found");
				return;
			}
			AdvAnimationPlayer player = target.gameObject.AddComponent<AdvAnimationPlayer>();
			player.AutoDestory = true;
			player.EnableSave = true;
			player.Play(animationData.Clip, engine.Page.SkippedSpeed, () =>
			{
			});
		}
	}

	// write
	public void OnWrite(BinaryWriter writer) {
        SpriteEffectData.Write(writer);
	}
}
