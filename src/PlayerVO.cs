/*
 * The whole player record that IO saves and loads as one protobuf message: per-level results,
 * completed levels, player and enemy deaths, found cogs and secret areas, and a count.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoTest
{
	/// <summary>
	/// The saved player record.
	/// </summary>
	[ProtoContract]
	public class PlayerVO
	{
		[ProtoMember(1)] public List<LevelPerformanceVO> LevelPerformances { get; set; }
		[ProtoMember(2)] public List<LevelVO> LevelsCompleted { get; set; }
		[ProtoMember(3)] public List<DeathVO> Deaths { get; set; }
		[ProtoMember(4)] public List<DeathVO> EnemyDeaths { get; set; }
		[ProtoMember(5)] public List<CogVO> Cogs { get; set; }
		[ProtoMember(6)] public List<SecretAreaVO> SecretAreas { get; set; }
		[ProtoMember(7)] public int SlowTimeCount { get; set; }

		/// <summary>
		/// Every list starts empty, both for a new player and before the serializer fills a loaded
		/// one, so either record has lists to add to.
		/// </summary>
		public PlayerVO()
		{
			LevelPerformances = new List<LevelPerformanceVO>();
			LevelsCompleted = new List<LevelVO>();
			Deaths = new List<DeathVO>();
			EnemyDeaths = new List<DeathVO>();
			Cogs = new List<CogVO>();
			SecretAreas = new List<SecretAreaVO>();
		}
	}
}
