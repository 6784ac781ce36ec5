/*
 * Serializable kerning record holding two integers and a float amount.
 */
using System;

[Serializable]
public class tk2dFontKerning
{
	public int c0;

	public int c1;

	public float amount;
}
