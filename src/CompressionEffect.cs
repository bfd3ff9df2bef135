/*
 * Drives a compression shader on the RawImages under this object. When enabled it swaps in a
 * CompressionFX material, pushes the compression value into it every frame, and puts a
 * Sprites/Default material back on destroy. Strength exposes the same value through Utage's
 * image-effect interface.
 */
using UnityEngine;
using UnityEngine.UI;
//
//画像を圧縮するような演出をＵＩに付加するクラスです
//
public class CompressionEffect : SpriteEffect, Utage.IImageEffectStrength
{
	RawImage[] rawImage;
	[Range(0.0f, 1.0f)]
	public float	compression = 0.5f;
	
	//
	//utage用
	//
	public float Strength
	{
		get { return compression; }
		set { compression = value; }
	}
	
	void Awake()
	{
		rawImage = GetComponentsInChildren<RawImage>();
	}
	void OnEnable()
	{
		defaultMaterial = new Material(Shader.Find("Sprites/Default"));
		forceMaterial = new Material(Shader.Find("2DImageFx/Standard/CompressionFX"));
		forceMaterial.hideFlags = HideFlags.None;
		if( rawImage != null )
		{
			if( (forceMaterial != null)&&(forceMaterial.shader != null) )
			{
				foreach( RawImage raw in rawImage )
				{
					if( raw != null )
						raw.material = forceMaterial;
				}
			}
		}
	}
	
	void OnDestroy()
	{
		if( rawImage != null )
		{
			if( ( defaultMaterial != null )&&( defaultMaterial.shader != null ) )
			{
				foreach( RawImage raw in rawImage )
				{
					if( raw != null )
						raw.material = defaultMaterial;
				}
			}
		}
	}
	
	void Update()
	{
		//
		//演出強制
		//
		if( ( rawImage != null )&&( rawImage.Length > 0 ) )
		{
			// A destroyed child compares equal to null in Unity; one such entry makes the cached
			// list be fetched again after the loop.
			bool	isDestroyed = false;
			foreach( RawImage raw in rawImage )
			{
				if( raw == null )
				{
					isDestroyed = true;
					continue;
				}
				
				// Puts the effect material back if something else replaced it on the image.
				if( raw.material.name != forceMaterial.name )
					raw.material = forceMaterial;
				
				raw.material.SetFloat("_Compression", compression);
			}
			if( isDestroyed )
			{
				rawImage = GetComponentsInChildren<RawImage>();
			}
		}
		else
		{
			// While no images are cached, the children are searched again every frame until some
			// appear.
			rawImage = GetComponentsInChildren<RawImage>();
		}
	}
}
