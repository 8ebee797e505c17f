/*
 * Creates battle effect objects. Each one looks up a movie definition through the engine's
 * domains, instantiates it, and parents it to the battle canvas. For effects described in JSON, a
 * left-side unit first tries an "_enemy" variant of the effect name. Damage numbers become one
 * clip per digit inside a container sprite placed at the unit's feet. The sorting layer comes from
 * GetSortingLayerName, and most instantiations pass a callback that hides and stops the movie on
 * creation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Or.Serialization;
using Brirezo.AS;
using Brirezo.Battle.Helpers;
using LWF;


namespace Brirezo.Battle
{
    public class EffectFactory
    {
        public EffectFactory()
        {
        }

        public static Effect CreateEffect(BattleEngine engine, JsonDictionary raw)
        {
            string effectType = (string)raw["effect_type"];
            string effectName = (string)raw["effect_name"];
            // A missing "chara" gives -1, which skips the enemy-variant lookup.
            int chara = !raw.ContainsKey("chara") ? -1 : (int)raw["chara"];

            MovieClass movieClass = null;
            // For example, effect_name "slash" on a left-side unit tries "slash_enemy" first and
            // falls back to "slash".
            if (chara != -1 && engine.unitManager.Get(chara).side == "left")
            {
                movieClass = engine.resources.domains.GetDefinition(effectType, effectName + "_enemy");
            }
            if (movieClass == null)
            {
                movieClass = engine.resources.domains.GetDefinition(effectType, effectName);
            }
            if (movieClass == null)
            {
                // Returns null when neither name resolves, so callers must check for it.
                return null;
            }
            else
            {
                Effect effect = new Effect(
                    movieClass.Instantiate(false, GetSortingLayerName(effectType), movie => {
						movie.SetVisible(false);
						movie.Stop();
                    }, "LWF Ext"));

                // blend_mode defaults to "normal" when it is absent.
                effect.blendMode = !raw.ContainsKey("blend_mode") ? "normal" : (string)raw["blend_mode"];
                effect.SetParent(engine.battleCanvas.transform);

                return effect;
            }
        }

        public static NumberEffect CreateDamageEffect(BattleEngine engine, JsonDictionary raw)
        {
            string effectType = (string)raw["effect_type"];
            string numberType = (string)raw["number_type"];
            MovieClass domain = engine.resources.domains.GetDefinition(effectType, numberType);
            AS.Sprite display = new GameObject().AddComponent<AS.Sprite>();
            display.transform.SetParent(engine.battleCanvas.transform);

            int margin = 13;
            // Every character of "value" must be a decimal digit, or int.Parse throws.
            string number = (string)raw["value"];

            List<MovieClip> list = new List<MovieClip>();
            for (int i = 0; i < number.Length; i++)
            {
                MovieClip effect = domain.Instantiate(false, GetSortingLayerName(effectType), movie => {
					movie.SetVisible(false);
					movie.Stop();
				});
                effect.GotoAndStop(1);
                // The digit picks a 1-based frame of the "num" child. For example, "7" shows frame
                // 8.
                int frame = int.Parse(number[i].ToString());
                // The handler removes all render handlers on the first render, so the frame is set
                // once, when the movie has actually rendered.
                effect.player.lwf._root.AddEventHandler("render", new Action<Movie>(movie =>
                {
                    movie.lwf._root.ClearEventHandler("render");
                    Movie num = movie.lwf.SearchMovieInstance("num");
                    if (num != null)
                    {
                        num.GotoAndStop(frame + 1);
                    }
                }));

                // Protect damage numbers are drawn at 0.8 scale.
                if (numberType == "protectDamage" || numberType == "protectContinuous")
                {
                    effect.scale = 0.8f;
                }

                // Digits step 19.5 (13 × 1.5) along x, giving 0, 19.5 and 39 for three digits. z
                // falls by 1 per digit.
                effect.localPosition3 = new Vector3(margin * 1.5f * i, 0, 10 - i);
                list.Add(effect);
                effect.transform.SetParent(display.transform);
            }

            Vector2 footPosition = (Vector2)engine.unitManager.Get((int)raw["chara"]).footPosition;
            // margin / 2 is integer division (6). A three-digit number therefore puts the
            // container at footPosition.x - 18.
            display.calculatedPosition2 = new Vector2(footPosition.x - margin / 2 * list.Count, footPosition.y);

            return new NumberEffect(list.ToArray(), numberType, display);
        }

        #region BattleEffects
        public static Effect CreateEmotion(BattleEngine engine, string name, Vector2 pos)
        {
            MovieClip clip = engine.resources.domains.GetDefinition("emotion", name).Instantiate();
            clip.calculatedPosition2 = pos;
            clip.transform.SetParent(engine.battleCanvas.transform);

            return new Effect(clip);
        }
        public static Effect CreateScenarioEffect(BattleEngine battleEngine, string effectName)
        {
            MovieClip clip = battleEngine.resources.domains.GetDefinition("scenario", effectName).Instantiate(true, "Overlay");
            clip.transform.SetParent(battleEngine.battleCanvas.transform);

            return new Effect(clip);
        }
        public static Effect CreatePrizeBoxEffect(BattleEngine battleEngine, string rarity)
        {
            // Rarity must be "1", "2" or "3". Any other value throws KeyNotFoundException.
            Dictionary<string, string> names = new Dictionary<string, string>
            {
                { ("1"), ("quest_item_drop_bronze") },
                { ("2"), ("quest_item_drop_silver") },
                { ("3"), ("quest_item_drop_gold") },
            };

            MovieClip clip = battleEngine.resources.domains.GetDefinition("scenario", names[rarity]).Instantiate(true, "Overlay");
            clip.transform.SetParent(battleEngine.battleCanvas.transform);

            return new Effect(clip);
        }
        public static Effect CreateBattlefieldPrizeBoxEffect(BattleEngine battleEngine, string rarity)
        {
            Dictionary<string, string> names = new Dictionary<string, string>
            {
                { ("1"), ("battlefield_item_drop_bronze") },
                { ("2"), ("battlefield_item_drop_silver") },
                { ("3"), ("battlefield_item_drop_gold") },
            };

            MovieClip clip = battleEngine.resources.domains.GetDefinition("battle_field_result", names[rarity]).Instantiate(true, "Overlay");
            clip.transform.SetParent(battleEngine.battleCanvas.transform);

            return new Effect(clip);
        }

		public static Effect CreateEffect(BattleEngine engine, string domainName, string linkageName, bool lefttop = false, string sortingLayerName = "UI", string blendMode = "none")
		{
			// Only "add" selects the additive "LWF Add" extension. Every other blend mode uses
			// "LWF".
			string extensionName = blendMode == "add" ? "LWF Add" : "LWF";
			MovieClip effect = engine.resources.domains
                .GetDefinition(domainName, linkageName).Instantiate(lefttop, sortingLayerName, movie =>
				{
					movie.SetVisible(false);
					movie.Stop();
				}, extensionName);
			effect.transform.SetParent(engine.battleCanvas.transform);

			return new Effect(effect);
		}

        /// <summary>
        /// Works like the string-based CreateEffect, but resolves through GetDefinitionEx.
        /// domainName is therefore the file key of a freshly created visual-effect library.
        /// </summary>
        public static Effect CreateVisualEffect(BattleEngine engine, string domainName, string linkageName, bool lefttop = false, string sortingLayerName = "UI", string blendMode = "none")
        {
			string extensionName = blendMode == "add" ? "LWF Add" : "LWF";
            MovieClip effect = engine.resources.domains
                .GetDefinitionEx(domainName, linkageName, "VisualEffect").Instantiate(lefttop, sortingLayerName, movie =>
				{
					movie.SetVisible(false);
					movie.Stop();
                }, extensionName);
            effect.transform.SetParent(engine.battleCanvas.transform);

			return new Effect(effect);
        }
        #endregion // BattleEffects

        public static string GetSortingLayerName(string effectType)
		{			
			switch (effectType)
			{
				case "unit":
				case "bad_states":
					return "BattleEffect";
				case "miss":
				case "damage":
					return "BattleOverlay";
				case "field":
					return "BattleFieldEffect";
				case "playerSkill":
				case "unitSkill":
				case "screen":
					return "Overlay";
				default:
					// Unknown effect types share the "BattleEffect" layer with "unit" and
					// "bad_states".
					return "BattleEffect";
			}
		}
	}
}
