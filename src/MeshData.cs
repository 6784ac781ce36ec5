/// <summary>
/// Mesh data kept with each SpriteSet sprite.
/// </summary>
[System.Serializable]
public class MeshData
{
}
