/*
 * Maps a unit, a side and a motion name to an image path. A "reverse_" prefix or the motion
 * "leave" switches between the ally and enemy sprite sets. "leave" is drawn with the run motion.
 * MotionNameToJobAnimationKey applies the same name rewriting without choosing a sprite.
 */
using System;
using System.Collections.Generic;
using Or.Serialization;
using UnityEngine;
using Brirezo.Models;
using Brirezo.Battle.Helpers;


namespace Brirezo.Battle
{
	public class MotionFactory
	{
        private const string TAG_REVERSE = "reverse_";

		public MotionFactory()
		{
		}

		public static Dictionary<string, string> GetMotionImageUris (Brirezo.Models.Unit unit, string side, string[] motionNames)
		{
			Dictionary<string, string> uris = new Dictionary<string, string> ();
			// A repeated motion name is resolved only once, on its first appearance.
			Array.ForEach (motionNames, motionName =>
			{
				if (!uris.ContainsKey (motionName))
				{
					uris.Add (motionName, GetMotionImageUri (unit, side, motionName));
				}
			});

			return uris;
		}

		/// <summary>
		/// Gets the motion image URI.
		/// </summary>
		/// <returns>The motion image URI.</returns>
		/// <param name="unit">Unit.</param>
		/// <param name="side">Side.</param>
		/// <param name="motionName">Motion name.</param>
		/// <example>
		/// MotionFactory.GetMotionImageUri (unit, "left", "idle")
		/// </example>
		public static string GetMotionImageUri (Unit unit, string side, string motionName)
		{
			// The left side uses enemy sprites by default. For example, ("left", "reverse_attack")
			// gives the ally sprite with motion "attack".
			string sprite = (side == "left") ? "enemy" : "ally";
			if (motionName.StartsWith (TAG_REVERSE))
			{
				sprite = (side == "left") ? "ally" : "enemy";
				motionName = motionName.Remove (0, TAG_REVERSE.Length);
			}

			// This check runs after the prefix is stripped. "reverse_leave" on the left therefore
			// ends as the ally sprite with motion "run", not a double swap.
			if (motionName == "leave") {
				sprite = (side == "left") ? "ally" : "enemy"; 
				motionName = "run"; 
			}

			string uri = Helpers.URIHelper.Get3dImageUri (unit, sprite, motionName);

			return string.Format ("/img/{0}.png", uri);
		}

		public static string MotionNameToJobAnimationKey (string motionName)
		{
			if (motionName.StartsWith (TAG_REVERSE))
			{
				motionName = motionName.Remove (0, TAG_REVERSE.Length);
			}
			if (motionName == "leave") {
				motionName = "run"; 
			}

			return motionName;
		}
	}
}
