/*
 * A level's saved results in PlayerVO.LevelPerformances: a high-score run, separate record deaths,
 * shards and time, and the cogs and secret areas found, each stored under its ProtoMember number.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoTest
{
	/// <summary>
	/// A level's records.
	/// </summary>
	[ProtoContract]
	public class LevelPerformanceVO
	{
		[ProtoMember(1)] public int LevelId { get; set; }
		[ProtoMember(2)] public ScoreAttributesVO HighScoreAttributes { get; set; }
		[ProtoMember(3)] public int RecordNumDeaths { get; set; }
		[ProtoMember(4)] public int RecordShardsCollected { get; set; }
		[ProtoMember(5)] public float RecordTimeTaken { get; set; }
		[ProtoMember(6)] public List<CogVO> CogsFound { get; set; }
		[ProtoMember(7)] public List<SecretAreaVO> SecretAreasFound { get; set; }

		/// <summary>
		/// Both lists start empty here, before the serializer fills any, so a loaded record with no
		/// cogs or secret areas still has lists to add to.
		/// </summary>
		private LevelPerformanceVO()
		{
			CogsFound = new List<CogVO>();
			SecretAreasFound = new List<SecretAreaVO>();
		}

		public LevelPerformanceVO(int __levelId) : this()
		{
			LevelId = __levelId;
		}
	}
}
