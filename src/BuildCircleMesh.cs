using UnityEngine;

/// <summary>
/// Builds a filled circle sector, a triangle fan from 0 to endAngle degrees, as the mesh of its
/// MeshFilter, and rebuilds it whenever endAngle changes.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class BuildCircleMesh : MonoBehaviour
{
	// The unit circle; the object's scale sizes it. Each triangle of the fan covers 10 degrees.
	private const float DEGREES_PER_SEGMENT = 10f;

	private float _endAngle = 360f;
	private Mesh _mesh;

	public float endAngle
	{
		get { return _endAngle; }
		set
		{
			if(value != _endAngle || _mesh == null)
			{
				_endAngle = value;
				Build();
			}
		}
	}

	void Awake()
	{
		Build();
	}

	private void Build()
	{
		if(_mesh == null)
		{
			_mesh = new Mesh();
			GetComponent<MeshFilter>().sharedMesh = _mesh;
		}

		int segments = Mathf.CeilToInt(_endAngle / DEGREES_PER_SEGMENT);
		Vector3[] vertices = new Vector3[segments + 2];
		int[] triangles = new int[segments * 3];

		// Vertex 0 is the centre; the rim runs from 0 degrees to endAngle.
		for(int i = 0; i <= segments; i++)
		{
			float angle = (segments == 0 ? 0f : _endAngle * i / segments) * Mathf.Deg2Rad;
			vertices[i + 1] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
		}

		for(int i = 0; i < segments; i++)
		{
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = i + 2;
			triangles[i * 3 + 2] = i + 1;
		}

		_mesh.Clear();
		_mesh.vertices = vertices;
		_mesh.triangles = triangles;
	}
}
