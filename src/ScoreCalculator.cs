using UnityEngine;

namespace ProtoTest
{
	public class ScoreCalculator
	{
		private const int POINTS_PER_SHARD = 10;
		private const int POINTS_PER_COG = 100;
		private const int POINTS_PER_DEATH = 50;

		/// <summary>
		/// Shards and cogs collected add to the score, deaths take from it; it never drops below 0.
		/// </summary>
		public static int GetScore(LevelVO __level, ScoreAttributesVO __scoreAttributes)
		{
			int score = __scoreAttributes.ShardsCollected * POINTS_PER_SHARD
				+ __scoreAttributes.CogsCollected.Count * POINTS_PER_COG
				- __scoreAttributes.NumDeaths * POINTS_PER_DEATH;
			return Mathf.Max(score, 0);
		}

		/// <summary>
		/// 0 to 4 stars: how many quarters of the best score the level allows (every shard and cog,
		/// no death) the score reaches. A level with nothing to collect gives all four.
		/// </summary>
		public static int GetStarRating(int __score, OscuraLevelAttributes __levelAttributes)
		{
			int best = __levelAttributes.NumShards * POINTS_PER_SHARD + __levelAttributes.NumCogs * POINTS_PER_COG;
			if(best <= 0)
				return 4;
			return Mathf.Clamp(__score * 4 / best, 0, 4);
		}
	}
}
