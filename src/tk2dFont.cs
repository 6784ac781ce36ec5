/*
 * Component holding a font's source object, material, texture, flags, target sizes and a
 * tk2dFontData reference. numCharacters is neither serialized nor shown in the Inspector.
 */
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

	public int targetHeight = 640;

	public float targetOrthoSize = 1f;

	[NonSerialized, HideInInspector]
	public int numCharacters = 256;
}
