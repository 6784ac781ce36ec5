using System;
using UnityEngine;

[AddComponentMenu("2D Toolkit/Backend/tk2dFont")]
public class tk2dFont : MonoBehaviour
{
	public UnityEngine.Object bmFont;

	public Material material;

	public Texture texture;

	public bool dupeCaps;

	public bool flipTextureY;

	public tk2dFontData data;

	/// <summary>
	/// 0x280 is 640.
	/// </summary>
	public int targetHeight = 0x280;

	public float targetOrthoSize = 1f;

	[NonSerialized, HideInInspector]
	public int numCharacters = 0x100;
}
