/*
 * Builds, rather than runs, the command tree for one damage result: a CommandSet of concurrent
 * display, damage, hit, sound, voice and status commands placed as the first step of a
 * CommandChain. Death handling follows in the same chain, so it starts only after the set reports
 * isTriggered: destruct or death animation plus erase for the unit, then a drop command, and last
 * the large boss's own death animation. A protector entry recurses into Build for the protecting
 * unit.
 */
using UnityEngine;
using System;
using System.Collections;
using Brirezo.Battle;
using Brirezo.Battle.Core;
using Brirezo.Battle.InnerCommands;
using Brirezo.Battle.Extensions;
using Brirezo.Battle.Helpers;
using Brirezo.Components;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandDamage {
        public static Core.Command Build(BattleEngine engine, Or.Serialization.JsonDictionary raw) {
            var charaIndex = (int)raw["chara"];
            var unit = engine.unitManager.Get(charaIndex);
            var damage = (int)raw["value"];
            // Zero or negative values skip damage processing and the hit effect but still get the
            // damage display.
            var hasDamage = damage > 0;

            CommandSet commands = new CommandSet((Or.Serialization.JsonDictionary)Or.Serialization.Json.Deserialize("{}"));

            // ダメージ表示
            commands.Entry(CommandHelper.CreateDamageEffectCommand(raw));
            if (hasDamage) {
                // ダメージ処理
                commands.Entry(new CommandUnitDamage(raw));
                if (raw["effect_name"] != null) {
                    commands.Entry(CommandHelper.CreateHitEffectCommand(raw));
                }
            }
            // ダメージ音
            var damageSoundJson = CreateDamageSoundJson(raw);
            if (damageSoundJson != null) {
                commands.Entry(new CommandSound(damageSoundJson));
            }
            // ダメージVoice
            var damageVoiceJson = CreateDamageVoiceJson(raw);
            if (damageVoiceJson != null) {
                commands.Entry(new CommandVoice(damageVoiceJson));
            }

            // 以下コンコミタント実行
            CommandChain chain;
            Or.Serialization.JsonCollection cols;

            // 新規状態異常
            if (raw.ContainsKey("new_states")) {
                cols = (Or.Serialization.JsonCollection)raw["new_states"];
                cols.ForEach(state => {
                    // 表示
                    commands.Entry(CommandHelper.CreateBadStateEffectCommand(raw, (string)state));
                    // 表示→アイコン遷移
                    chain = new CommandChain(new Hashtable() {
                            {"break_type", "none"}}.ToJson());
                    // Each state gets its own chain: a wait set to 5 frames with manual break
                    // type, then the "<state>_icon" effect, so the icon command starts only after
                    // the wait triggers.
                    chain.Entry(new CommandWait(new Hashtable() {
                        {"break_type", "manual"},
                        {"frame", 5}
                    }.ToJson()));
                    chain.Entry(CommandHelper.CreateBadStateEffectCommand(raw, state + "_icon"));
                    commands.Entry(chain);
                });
            }
            // 新規弱体
            if (raw.ContainsKey("new_debuffs")) {
                // Debuffs are shown the same way as new states: the label effect in the set, plus
                // a chain that waits before the icon effect.
                cols = (Or.Serialization.JsonCollection)raw["new_debuffs"];
                cols.ForEach(state => {
                    // 表示
                    commands.Entry(CommandHelper.CreateBadStateEffectCommand(raw, (string)state));
                    // 表示→アイコン遷移
                    chain = new CommandChain(new Hashtable() {
                            {"break_type", "none"}}.ToJson());
                    chain.Entry(new CommandWait(new Hashtable() {
                        {"break_type", "manual"},
                        {"frame", 5}
                    }.ToJson()));
                    chain.Entry(CommandHelper.CreateBadStateEffectCommand(raw, state + "_icon"));
                    commands.Entry(chain);
                });
            }

            // かばう
            if (raw.ContainsKey("protector") && raw["protector"] != null) {
                // The protector's JSON is edited in place with the protect circle effect, sound,
                // add blend and protect flag, then built recursively so the protector gets its own
                // damage, voice and death handling.
                var protectJson = (Or.Serialization.JsonDictionary)raw["protector"];
                protectJson.AddObject("effect_name", "protect_circle");
                protectJson.AddObject("sound_name", "_27010401");
                protectJson.AddObject("blend_mode", "add");
                protectJson.AddObject("protect", true);
                commands.Entry(Build(engine, protectJson));

                // The "protect" effect on the protector is entered into the same set as the
                // protector's tree.
                commands.Entry(new CommandEffect(new Hashtable() {
                    {"effect_type", "unit"},
                    {"effect_name", "protect"},
                    {"blend_mode", "add"},
                    {"chara", protectJson["chara"]},
                    {"to", protectJson["chara"]}
                }.ToJson()));
            }

            chain = new CommandChain(new Hashtable() {
                    {"break_type", "none"}}.ToJson());

            // 同時コマンドをチェインのchainに登録
            chain.Entry(commands);

            // 大型ボス本体の死亡判定
            var masterUnit = unit is LargeBossBattleUnit ? unit : null;
            // A large boss unit is its own master, a part uses the left side's leader, and for
            // either raw.parent.death tells whether the master dies.
            if (unit is LargeBossBattleUnitPart) {
                masterUnit = engine.unitManager.GetLeader("left");
            }
            var resultMaster = false;
            if (masterUnit != null) {
                resultMaster = (bool)raw["parent"]["death"];
            }
            // 大型ボスの死亡演出
            CommandChain masterDeathChain = null;
            // playDeathAnimation is set as soon as a death is scheduled, so later Build calls skip
            // it while the flag stays set.
            if (resultMaster && masterUnit.model.playDeathAnimation == false) {
                var masterIndex = engine.unitManager.GetIndex(masterUnit);
                masterUnit.model.playDeathAnimation = true;
                masterDeathChain = new CommandChain(new Hashtable() {
                    {"break_type", "none"}
                }.ToJson());
                masterDeathChain.Entry(new CommandAnimation(new Hashtable() {
                    {"animation_name", "death"},
                    {"chara", masterIndex}
                }.ToJson()));
            }

            // ユニットの死亡アニメ
            var result = raw.ContainsKey("death") && (bool)raw["death"];
            // A missing death key counts as no death; a part gets its destruct command, other
            // units play death and are erased, and both then get the dungeon drop.
            if (result && unit.model.playDeathAnimation == false) {
                unit.model.playDeathAnimation = true;
                var deathChain = new CommandChain(new Hashtable() {
                    {"break_type", "none"}
                }.ToJson());
                // Partのみ：部位破壊演出
                if (unit is LargeBossBattleUnitPart) {
                    deathChain.Entry(new CommandLargeBossDestruct(new Hashtable() {
                        {"chara", charaIndex}
                    }.ToJson()));
                } else {
                    deathChain.Entry(new CommandAnimation(new Hashtable() {
                        {"animation_name", "death"},
                        {"chara", charaIndex}
                    }.ToJson()));
                    deathChain.Entry(new CommandErase(charaIndex));
                }
                deathChain.Entry(new CommandDungeonDrop(new Hashtable() {
                    {"chara", charaIndex}
                }.ToJson()));
                chain.Entry(deathChain);
            }

            // 大型ボスの死亡アニメをチェイン最後に追加
            if (masterDeathChain != null) {
                // Entered last, so the boss animation starts only after the unit's own death chain
                // triggers.
                chain.Entry(masterDeathChain);
            }

            return chain;
        }

        private static Or.Serialization.JsonDictionary CreateDamageSoundJson(Or.Serialization.JsonDictionary raw) {
            var damage = (int)raw["value"];
            // Zero damage always uses the fixed sound; other values use sound_name. Example: value
            // 0 gives "_20000001", and value -5 without sound_name gives null, so no sound command
            // is added.
            var soundName = damage != 0 ? (raw.ContainsKey("sound_name") == false ? string.Empty : (string)raw["sound_name"]) : "_20000001";
            if (string.IsNullOrEmpty(soundName)) {
                return null;
            }
            return new Hashtable() {{"sound_name", soundName}}.ToJson();
        }

        private static Or.Serialization.JsonDictionary CreateDamageVoiceJson(Or.Serialization.JsonDictionary raw) {
            var damage = (int)raw["value"];
            // Non-positive damage gets the miss voice unless the hit is continuous or wide-range,
            // which get none; value 0 with both false gives "v009" with type "miss".
            if (damage <= 0) {
                if ((bool)raw["continuous"] || (bool)raw["wide_range"]) {
                    return null;
                }
            }
            return new Hashtable() {
                {"voice_name", damage <= 0 ? "v009" : "v008"},
                {"chara", raw["chara"]},
                {"voice_type", damage <= 0 ? "miss" : "damage"},
                {"value", damage}
            }.ToJson();
        }

    }
}
