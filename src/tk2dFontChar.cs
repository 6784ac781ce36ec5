/*
 * Serializable glyph record of four Vector3 fields and a float advance.
 */
using System;
using UnityEngine;

[Serializable]
public class tk2dFontChar
{
	public Vector3 p0;

	public Vector3 p1;

	public Vector3 uv0;

	public Vector3 uv1;

	public float advance;
}
