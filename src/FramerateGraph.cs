/*
 * Draws a bar graph of frame times as a mesh. Each column has a bottom vertex at height 0 and a
 * top vertex at the frame's duration times heightScale. Adjacent columns form quads, drawn red by
 * an overlay shader without depth testing.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class FramerateGraph : MonoBehaviour
{
	protected void Start()
	{
		mesh = new Mesh();
		
		SetupMesh();
		
		Texture2D tex = new Texture2D(1,1);
		tex.SetPixel(0,0,Color.red);
		tex.Apply();
		
		(gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter).sharedMesh = mesh;
		(gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer).sharedMaterial = 
			new Material (
			"Shader \"FramerateGraph\" {" +
			"Properties {" +
			"\t_MainTex (\"Base (RGB)\", 2D) = \"black\" {}" +
			"}" +
			"SubShader { Tags {\"Queue\" = \"Overlay\" }" +
			" Pass {" +
			"    Blend Off" +
			"    ZWrite Off ZTest Always Cull Off Fog { Mode Off }" +
			"    BindChannels {" +
			"\t\tBind \"Vertex\", vertex" +
			"\t\tBind \"texcoord\", texcoord" +
			"\t}" +
			"   SetTexture[_MainTex] {" +
			"      combine texture" +
			"}} } }");
		
		(gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer).sharedMaterial.mainTexture = tex;
	}
	
	private void SetupMesh()
	{	
		// history holds the column count the mesh was built for, which lets Update notice when
		// frames changes.
		history = frames;
		vertices = new Vector3[history*2];
		
		for(int i = 0; i < history; i++)
		{
			vertices[i*2]	 	= new Vector3(i, 0, 0);
			vertices[i*2+1]	 	= new Vector3(i, 1, 0);
		}
		
		int[] triangles = new int[(history*2-2)*6];
		
		for(int i = 0; i < history-1; i++)
		{
			triangles[i*6] = i*2;
			triangles[i*6+1] = i*2+1;
			triangles[i*6+2] = i*2+2;
			triangles[i*6+3] = i*2+3;
			triangles[i*6+4] = i*2+2;
			triangles[i*6+5] = i*2+1;
		}
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = new Vector2[vertices.Length];
		mesh.triangles = triangles;
	}
	
	protected void Update()
	{
		if(history != frames && frames > 2)
			SetupMesh();
			
		if(heartBeat)
		{
			// heartBeat mode writes at a cursor that wraps around like a sweep. The modulo also
			// pulls the cursor back into range after the mesh shrinks.
			curFrame %= history;
			// A 0.016 s frame with heightScale 100 puts the top vertex at 1.6.
			vertices[curFrame*2+1].y = Time.deltaTime*heightScale;
			curFrame++;
		}
		else
		{
			// In the other mode, every sample shifts one column left and the newest goes at the
			// right end.
			for(int i = 0; i < history-1; i++)
				vertices[i*2+1].y = vertices[(i+1)*2+1].y;
			
			vertices[(history-1)*2+1].y = Time.deltaTime*heightScale;
		}
		
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}
	
	private Mesh mesh;
	private Vector3[] vertices;
	private int curFrame;
	
	public float heightScale = 100;
	public bool heartBeat = true;
	public int frames = 60;
	
	private int history = 60;
}
