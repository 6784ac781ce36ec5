/*
 * One level attempt's results as a protobuf message: time, score, star rating, deaths, shards and
 * cogs; the constructor starts CogsCollected empty so cogs can be added at once.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace ProtoTest
{
	/// <summary>
	/// One run of a level.
	/// </summary>
	[ProtoContract]
	public class ScoreAttributesVO
	{
		[ProtoMember(1)] public float TimeTaken { get; set; }
		[ProtoMember(2)] public int Score { get; set; }
		[ProtoMember(3)] public int Rating { get; set; }
		[ProtoMember(4)] public int NumDeaths { get; set; }
		[ProtoMember(5)] public int ShardsCollected { get; set; }
		[ProtoMember(6)] public List<CogVO> CogsCollected { get; set; }

		public ScoreAttributesVO()
		{
			CogsCollected = new List<CogVO>();
		}
	}
}
