/*
 * Software rasterizer that writes into a row-major colour array and copies it into a
 * point-filtered texture in Present. ClipAndDrawTriangle turns clip-space vertices into pixel
 * coordinates. DrawTriangle sorts them by y and splits the triangle into two flat-edged halves,
 * which are filled by adding red (upper half) or green (lower half).
 */
using UnityEngine;

public class RasterBuffer
{
	private	Color[]	_buffer;
	private	int		_width;
	private int		_height;
	private	Texture2D	_texture;
	
	public RasterBuffer(int __width, int __height)
	{
		_width = __width;
		_height = __height;
		
		// Pixel (x, y) is stored at x + y * width, so on a 4-wide buffer (1, 2) is index 9.
		_buffer = new Color[__width * __height];
		
		Clear();
	}
	
	public int width
	{
		get
		{
			return _width;
		}
	}

	public int height
	{
		get
		{
			return _height;
		}
	}
	
	public Texture2D Present()
	{
		// The texture is created once, as ARGB32 with no mipmaps, and refilled on each later call.
		if(_texture == null)
		{
			_texture = new Texture2D(_width, _height, TextureFormat.ARGB32, false);
			_texture.filterMode = FilterMode.Point;
		}
		
		_texture.SetPixels(_buffer);
		_texture.Apply(false);
		
		return _texture;
	}
	
	public void Clear()
	{
		for(int index = 0; index < _buffer.Length; index++)
			_buffer[index] = Color.black;
	}
	
	public void PlotPixel(int __x, int __y, Color __color)
	{
		// Coordinates outside the buffer are dropped without error.
		if(__x < 0 || __x >= _width || __y < 0 || __y >= _height)
			return;
		
		_buffer[__x + __y * _width] = __color;
	}
	
	public void PlotPixelAdditive(int __x, int __y, Color __color)
	{
		if(__x < 0 || __x >= _width || __y < 0 || __y >= _height)
			return;
		
		_buffer[__x + __y * _width] += __color;
	}
	
	public void PlotPixel(Vector2 __pos, Color __color)
	{
		// Flooring maps (2.7, -0.1) to (2, -1), which the bounds check then drops.
		int x = Mathf.FloorToInt(__pos.x);
		int y = Mathf.FloorToInt(__pos.y);
		
		PlotPixel(x, y, __color);
	}
	
	public void ClipAndDrawTriangle(Vector4 __v0, Vector4 __v1, Vector4 __v2)
	{
		{
			// Divides by w, then maps -1..1 to 0..1; with x/w = 0 and width 64, Scale gives x =
			// 32.
			Vector3 v0 = (Vector3)(__v0 / __v0.w) * 0.5f + new Vector3(0.5f, 0.5f, 0.0f);
			Vector3 v1 = (Vector3)(__v1 / __v1.w) * 0.5f + new Vector3(0.5f, 0.5f, 0.0f);
			Vector3 v2 = (Vector3)(__v2 / __v2.w) * 0.5f + new Vector3(0.5f, 0.5f, 0.0f);
			
			v0.Scale(new Vector3(_width, _height, 1.0f));
			v1.Scale(new Vector3(_width, _height, 1.0f));
			v2.Scale(new Vector3(_width, _height, 1.0f));
			
			DrawTriangle(v0, v1, v2);
		}
	}
	
	public void DrawTriangle(Vector3 __v0, Vector3 __v1, Vector3 __v2)
	{
		// These three swaps sort the vertices by descending y, so v0 is highest and v2 lowest.
		if(__v0.y < __v1.y)
		{
			Vector3 dummy = __v1;
			__v1 = __v0;
			__v0 = dummy;
		}
		
		if(__v0.y < __v2.y)
		{
			Vector3 dummy = __v2;
			__v2 = __v0;
			__v0 = dummy;
		}
		
		if(__v1.y < __v2.y)
		{
			Vector3 dummy = __v2;
			__v2 = __v1;
			__v1 = dummy;
		}
		
		float yDistFull = __v2.y - __v0.y;
		float yDistTopHalf = __v1.y - __v0.y;
		float yRatioTopHalf = yDistTopHalf / yDistFull;
		
		// Point on the long edge at the middle vertex's height; the swap below leaves __v1 on the
		// left and v3 on the right.
		Vector3 v3 = __v0 + (__v2 - __v0) * yRatioTopHalf;
		
		if(v3.x < __v1.x)
		{
			Vector3 dummy = v3;
			v3 = __v1;
			__v1 = dummy;
		}
		
		RasterizeUpperTriangle(__v0, __v1, v3);
		RasterizeLowerTriangle(__v1, v3, __v2);
	}
	
	private void RasterizeUpperTriangle(Vector3 __v0, Vector3 __v1, Vector3 __v2)
	{
		int yStart = Mathf.CeilToInt(__v0.y);
		int yEnd = Mathf.CeilToInt(__v1.y);
		
		// A zero-height half has nothing to draw.
		if(yStart <= yEnd)
			return;
		
		float	slopeLeftToTop = (__v1.x - __v0.x) / (__v1.y - __v0.y);
		float	slopeRightToTop = (__v2.x - __v0.x) / (__v2.y - __v0.y);
		
		float	leftStart = __v0.x;
		float	rightStart = leftStart;
			
		// Rows run downward, so each edge's x is stepped by subtracting its dx/dy slope.
		for(int y = yStart; y >= yEnd; y--)
		{
			int xStart = Mathf.CeilToInt(leftStart);
			int xEnd = Mathf.CeilToInt(rightStart);
			
			// Fills from ceil(left) up to but not including ceil(right); left 2.3 and right 5.0
			// fill x = 3 and 4.
			for(int x = xStart; x < xEnd; x++)
				PlotPixelAdditive(x, y, new Color(0.2f, 0.0f, 0.0f, 1.0f));
			
			leftStart -= slopeLeftToTop;
			rightStart -= slopeRightToTop;
		}
	}
	
	private void RasterizeLowerTriangle(Vector3 __v0, Vector3 __v1, Vector3 __v2)
	{
		// Starts one row below the middle row, which the upper half has already filled, and steps
		// both edges one row ahead to match.
		int yStart = Mathf.CeilToInt(__v0.y) - 1;
		int yEnd = Mathf.CeilToInt(__v2.y);
		
		if(yStart <= yEnd)
			return;
		
		float	slopeTopToLeft = (__v2.x - __v0.x) / (__v2.y - __v0.y);
		float	slopeTopToRight = (__v2.x - __v1.x) / (__v2.y - __v1.y);
		
		float	leftStart = __v0.x - slopeTopToLeft;
		float	rightStart = __v1.x - slopeTopToRight;
		
		for(int y = yStart; y >= yEnd; y--)
		{
			int xStart = Mathf.CeilToInt(leftStart);
			int xEnd = Mathf.CeilToInt(rightStart);
			
			for(int x = xStart; x < xEnd; x++)
				PlotPixelAdditive(x, y, new Color(0.0f, 0.2f, 0.0f, 1.0f));
			
			leftStart -= slopeTopToLeft;
			rightStart -= slopeTopToRight;
		}
	}
}
