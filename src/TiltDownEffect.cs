/*
 * Forces a TiltDown shader material onto every child RawImage and each frame feeds it a tilt value
 * swinging between -mul and +mul along a ping-pong curve, restoring a Sprites/Default material on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class TiltDownEffect : SpriteEffect
{
	RawImage[] rawImage;
	[Range(0.0f, 1.0f)]
	public	float	mul = 0.08f;
	public	AnimationCurve	anm;
	[Range(0.0f, 1.0f)]
	public	float	speed = 0.15f;
	
	void Awake()
	{
		rawImage = GetComponentsInChildren<RawImage>();
		
		// Replaces any curve set in the inspector: -1 at 0, 1 at 0.5, -1 at 1, ping-ponging
		// outside that range.
		Keyframe[] keys = new Keyframe[3];
		keys[0] = new Keyframe(0.0f, -1.0f);
		keys[1] = new Keyframe(0.5f, 1.0f);
		keys[2] = new Keyframe(1.0f, -1.0f);
		anm = new AnimationCurve(keys);
		anm.preWrapMode	= WrapMode.PingPong;
		anm.postWrapMode	= WrapMode.PingPong;
	}
	void OnEnable()
	{
		defaultMaterial = new Material(Shader.Find("Sprites/Default"));
		forceMaterial = new Material(Shader.Find("2DImageFx/ExtraShaders/TiltDown"));
		forceMaterial.hideFlags = HideFlags.None;
		if( rawImage != null )
		{
			if( ( forceMaterial != null )&&( forceMaterial.shader != null ) )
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
				
				if( raw.material.name != forceMaterial.name )
					raw.material = forceMaterial;
				// Example: Time.time 10 with speed 0.15 gives 1.5, which ping-pongs to 0.5, so the
				// curve yields 1 and the shader gets 1 × 0.08 = 0.08.
				raw.material.SetFloat("TiltDownUV_TiltDownUV_Value_1", anm.Evaluate(Time.time * speed)*mul);
			}
			// Rescans after the loop, so a destroyed child is dropped from the next frame on.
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
