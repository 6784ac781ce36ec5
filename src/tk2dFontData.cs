/*
 * Component holding a font's line height, its glyph and kerning arrays, its largest width and its
 * material.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Backend/tk2dFontData")]
public class tk2dFontData : MonoBehaviour
{
	public float lineHeight;

	public tk2dFontChar[] chars;

	public tk2dFontKerning[] kerning;

	public float largestWidth;

	public Material material;
}
