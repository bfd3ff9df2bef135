/*
 * Swaps every child RawImage onto a DestroyedFX shader material and, each frame, pushes alpha,
 * seed and destroyed into it, rescanning children when any cached one is gone; OnDestroy puts a
 * Sprites/Default material back.
 */
using UnityEngine;
using UnityEngine.UI;
//
//完全に破壊するような演出をＵＩに付加するクラスです
//
public class DestroyedEffect : SpriteEffect, Utage.IImageEffectStrength
{
	/// <summary>
	/// Cached in Awake and refreshed by Update when it is empty or holds destroyed entries.
	/// </summary>
	RawImage[] rawImage;
	[Range(0.0f, 1.0f)]
	public float	alpha = 1.0f;
	[Range(0.001f, 1.0f)]
	public float	seed = 1.0f;
	[Range(0.0f, 1.0f)]
	public float	destroyed = 0.5f;
	
	//
	//utage用
	//
	public float Strength
	{
		// Strength reads and writes destroyed, so driving it through Utage.IImageEffectStrength
		// sets the _Distortion amount.
		get { return destroyed; }
		set { destroyed = value; }
	}
	
	void Awake()
	{
		rawImage = GetComponentsInChildren<RawImage>();
	}
	void OnEnable()
	{
		defaultMaterial = new Material(Shader.Find("Sprites/Default"));
		forceMaterial = new Material(Shader.Find("2DImageFx/Standard/DestroyedFX"));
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
			bool	isDestroyed = false;
			foreach( RawImage raw in rawImage )
			{
				if( raw == null )
				{
					isDestroyed = true;
					continue;
				}
				
				// Reassigns forceMaterial if something else has replaced a child's material.
				if( raw.material.name != forceMaterial.name )
					raw.material = forceMaterial;
				
				// Inverted: alpha 1 sends _Alpha 0, and alpha 0.25 sends 0.75.
				raw.material.SetFloat("_Alpha", 1.0f - alpha);
				raw.material.SetFloat("_Distortion", destroyed);
				raw.material.SetFloat("_Size", seed);
			}
			if( isDestroyed )
			{
				rawImage = GetComponentsInChildren<RawImage>();
			}
		}
		else
		{
			rawImage = GetComponentsInChildren<RawImage>();
		}
	}
}
