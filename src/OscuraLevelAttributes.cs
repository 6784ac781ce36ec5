using UnityEngine;

/// <summary>
/// Sits on "00_LevelAttributes": how many shards and cogs the level holds.
/// </summary>
public class OscuraLevelAttributes : MonoBehaviour
{
	public int NumShards;
	public int NumCogs;
}
