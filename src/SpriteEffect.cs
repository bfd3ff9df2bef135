/*
 * Shared base holding the forced effect material and the material restored on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteEffect : MonoBehaviour
{
	[HideInInspector]
	public	Material	forceMaterial;
	protected	Material	defaultMaterial;
}
