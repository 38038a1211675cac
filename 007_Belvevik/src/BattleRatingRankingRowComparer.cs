/*
 * Orders ranking rows by score from highest to lowest, breaking ties by descending position and
 * then by descending Id.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Utility;

public class BattleRatingRankingRowComparer : IComparer<RankingRow>
{
	public int Compare (RankingRow x, RankingRow y)
	{
		//score
		int res = y.Score.CompareTo(x.Score);
		if (res == 0)
		{
			//position
			res = y.Position.CompareTo(x.Position);
		}
		if (res == 0)
		{
			//ownerId
			res = y.Id.CompareTo(x.Id);
		}
		return res;
	}
}
