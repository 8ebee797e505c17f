/*
 * Builds the slash-joined sprite asset path for a unit's motion. For example, imgDir "a",
 * direction "front", jobRank 2, weaponImageId 5 with no common image and motion "attack" give
 * "character/a/front/2_5_attack".
 */
using System.Collections.Generic;
using System.Linq;
using Brirezo.Models;

namespace Brirezo.Battle.Helpers
{
	public static class URIHelper
	{
		public static string Get3dImageUri(Unit unit, string direction, string motionName)
		{
			if (unit.cardId == -1)
			{
				// プレジデント
				return string.Format("battle/president_{0}", motionName);
			}
			var result = new List<string>();
			result.Add("character");
			result.Add(unit.imgDir);
			result.Add(direction);
			// A unit with no job rank or no weapon image uses the bare motion name; a common
			// weapon image drops the job rank from the segment.
			if (unit.jobRank == 0 || unit.weaponImageId == 0)
			{
				result.Add(motionName);
			}
			else if (unit.weaponCommonImaged)
			{
				result.Add(string.Format("{0}_{1}", unit.weaponImageId, motionName));
			}
			else
			{
				result.Add(string.Format("{0}_{1}_{2}", unit.jobRank, unit.weaponImageId, motionName));
			}
			return string.Join("/", result.ToArray());
		}
	}
}
