/*
 * Shows a dungeon event popup built from LWF movie clips: an optional floor clip, an effect clip,
 * and a message window whose text mesh fades in. Init positions the object from an offset and maps
 * the event type to an effect clip name, a message and a sound schedule. It then runs the Playloop
 * coroutine, which plays the floor and window clips, starts the effect clip and waits for it to
 * report its end. The sp_dungeon and fairy entry points play a named clip directly, either looping
 * or once with an end callback; the fairy text entry points show only the window. The shared
 * frames and codes lists are built with equal lengths in every case and are handed to
 * setSoundsDungeon together as parallel arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Or.Serialization;
using UnityEngine;

/// <summary>
/// Each finish path raises at most one event and then destroys this game object, so an instance
/// serves one popup.
/// </summary>
public class DungeonEventEffect : MonoBehaviour
{
  /// <summary>
  /// Message for the text mesh. setEffectName or the fairy initializers write it, and setEffectName
  /// and FairyTextInit copy it into the mesh.
  /// </summary>
  private string window_text = string.Empty;
  [SerializeField]
  private Or.UI.LWFPX effectLWF;
  /// <summary>
  /// Frame numbers for the sound schedule, matched with codes by index. It stays null until some
  /// case assigns it, and it keeps its value between calls on the same instance.
  /// </summary>
  private List<int> frames;
  private List<Brirezo.Types.SystemSoundType.CodesDungeon> codes;
  [SerializeField]
  private Or.UI.LWFPX baseLWF;
  [SerializeField]
  private Or.UI.LWFPX windowLWF;
  [SerializeField]
  private TextMesh text;
  [SerializeField]
  private GameObject windowRoot;
  /// <summary>
  /// Raised when a one-shot effect clip ends, just before this object is destroyed.
  /// </summary>
  public event Action FinalizeEvent;
  /// <summary>
  /// Raised by FairyText_Finalize once the fairy message has been held long enough.
  /// </summary>
  public event Action FairyText_FinalizeEvent;

  /// <summary>
  /// The order matters: the text starts hidden, then the object is positioned, then the clip name,
  /// message and sounds are chosen before the coroutine reads them.
  /// </summary>
  public void Init(string _dungeonID, string event_type, JsonDictionary eventDic, Vector2 _offset)
  {
    if (text != null)
    {
      // Alpha 0 lets Playloop fade the message in from invisible.
      text.color = new Color(1f, 1f, 1f, 0f);
    }
    setOffset(_offset);
    string _effectName = setEffectName(event_type, eventDic);
    setBaseEffect(_dungeonID);
    // Starting by string name passes _effectName as the coroutine's single argument.
    StartCoroutine("Playloop", _effectName);
  }

  /// <summary>
  /// Moves the RectTransform by fixed steps when the offset falls outside 8..30 on x or 6..18 on y.
  /// Each axis is tested on its own, so a corner gets two shifts. The shifts add to the current
  /// position, so a second call moves the object again.
  /// </summary>
  private void setOffset(Vector2 _offset)
  {
    float x = 90f;
    float y = 30f;
    // Low x moves right by 90 * 0.75 = 67.5; high x moves left by the full 90.
    if (_offset.x < 8f)
    {
      RectTransform component = base.gameObject.GetComponent<RectTransform>();
      component.anchoredPosition3D = new Vector3(component.anchoredPosition3D.x + x * 0.75f, component.anchoredPosition3D.y, component.anchoredPosition3D.z);
    }
    if (_offset.x > 30f)
    {
      RectTransform component2 = base.gameObject.GetComponent<RectTransform>();
      component2.anchoredPosition3D = new Vector3(component2.anchoredPosition3D.x - x, component2.anchoredPosition3D.y, component2.anchoredPosition3D.z);
    }
    // Low y moves down 30; high y moves up only 30 * 0.5 = 15. For example, offset (5, 20) gives
    // +67.5 on x and +15 on y.
    if (_offset.y < 6f)
    {
      RectTransform component3 = base.gameObject.GetComponent<RectTransform>();
      component3.anchoredPosition3D = new Vector3(component3.anchoredPosition3D.x, component3.anchoredPosition3D.y - y, component3.anchoredPosition3D.z);
    }
    if (_offset.y > 18f)
    {
      RectTransform component4 = base.gameObject.GetComponent<RectTransform>();
      component4.anchoredPosition3D = new Vector3(component4.anchoredPosition3D.x, component4.anchoredPosition3D.y + y * 0.5f, component4.anchoredPosition3D.z);
      // Only in the high-y case is the message window also raised, by 180 on top of the object's
      // own shift.
      if (windowRoot != null)
      {
        RectTransform component5 = windowRoot.GetComponent<RectTransform>();
        component5.anchoredPosition3D = new Vector3(component5.anchoredPosition3D.x, component5.anchoredPosition3D.y + 180f, component5.anchoredPosition3D.z);
      }
    }
  }

  /// <summary>
  /// Each if compares against a different literal, so at most one block runs. An unrecognized type
  /// returns event_type unchanged as the clip name with an empty message and leaves frames and
  /// codes untouched.
  /// </summary>
  private string setEffectName(string event_type, JsonDictionary eventDic)
  {
    string result = event_type;
    // Cleared first so that types with no message, such as portal, show empty text.
    window_text = string.Empty;
    if (event_type == "portal")
    {
      // The id is incremented before it is appended: portal_id 0 gives "portal01" and 2 gives
      // "portal03". Portal assigns no sound schedule.
      int portalNumber = (int)eventDic["portal_id"];
      portalNumber++;
      result = "portal0" + portalNumber;
    }
    if (event_type == "box")
    {
      int rarity = (int)eventDic["box"]["rarity"];
      // The copper default covers any rarity other than 1 to 3. In that case no message is set and
      // the window text stays empty.
      result = "box_copper";
      if (rarity == 1)
      {
        result = "box_copper";
        window_text = "アイテムを発掘！\n宝箱を入手した";
      }
      if (rarity == 2)
      {
        result = "box_silver";
        window_text = "アイテムを発掘！\n宝箱を入手した";
      }
      if (rarity == 3)
      {
        result = "box_gold";
        window_text = "アイテムを発掘！\n宝箱を入手した";
      }
      frames = new List<int>
      {
        1,
        15,
        20
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000013,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_31002200
      };
    }
    if (event_type == "buff")
    {
      frames = new List<int>
      {
        1,
        12,
        15
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21010802,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_31002200
      };
      result = "buff";
      window_text = "強化の魔法陣！\n探索終了まで部隊の能力が上昇";
      // The generic text applies only when buff_type is absent. When buff_type is present the text
      // is cleared first, so an unlisted value leaves the message empty.
      if (eventDic != null && eventDic.ContainsKey("buff_type"))
      {
        string buffType = (string)eventDic["buff_type"];
        window_text = string.Empty;
        switch (buffType)
        {
          case "patkup":
            window_text = "強化の魔法陣！\n探索終了まで部隊の物攻が上昇";
            break;
          case "pdefup":
            window_text = "強化の魔法陣！\n探索終了まで部隊の物防が上昇";
            break;
          case "matkup":
            window_text = "強化の魔法陣！\n探索終了まで部隊の魔攻が上昇";
            break;
          case "mdefup":
            window_text = "強化の魔法陣！\n探索終了まで部隊の魔防が上昇";
            break;
        }
      }
    }
    if (event_type == "debuff")
    {
      frames = new List<int>
      {
        1,
        12,
        14
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20060302,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_31002200
      };
      result = "debuff";
      window_text = "弱体の魔法陣…\n探索終了まで部隊の能力が低下";
      // Follows the same rule as buff: a debuff_type outside the four listed cases leaves the
      // message empty.
      if (eventDic != null && eventDic.ContainsKey("debuff_type"))
      {
        string debuffType = (string)eventDic["debuff_type"];
        window_text = string.Empty;
        switch (debuffType)
        {
          case "patkdown":
            window_text = "弱体の魔法陣…\n探索終了まで部隊の物攻が低下";
            break;
          case "pdefdown":
            window_text = "弱体の魔法陣…\n探索終了まで部隊の物防が低下";
            break;
          case "matkdown":
            window_text = "弱体の魔法陣…\n探索終了まで部隊の魔攻が低下";
            break;
          case "mdefdown":
            window_text = "弱体の魔法陣…\n探索終了まで部隊の魔防が低下";
            break;
        }
      }
    }
    if (event_type == "damage")
    {
      frames = new List<int>
      {
        1,
        13,
        14
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20070008,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_25011001
      };
      result = "damage";
      window_text = "罠にかかった…\n部隊のHPが減少した";
    }
    if (event_type == "recovery")
    {
      frames = new List<int>
      {
        1,
        15,
        17
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21010802,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_25011001
      };
      result = "recovery";
      window_text = "安息地を発見！\n部隊のHPが回復した";
    }
    if (event_type == "various")
    {
      frames = new List<int>
      {
        1,
        17,
        21,
        24
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30710200,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_31002200,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20081801
      };
      result = "various";
      window_text = "魔力の封印を開放！\nしばらくの間、部隊が大幅強化！";
    }
    // Fairy sets a clip and a message but no sound schedule, so any frames and codes left from an
    // earlier call stay in place.
    if (event_type == "fairy")
    {
      result = "fairy_start";
      window_text = "おっと..ルカだ！";
    }
    if (event_type == "monster")
    {
      frames = new List<int>
      {
        1,
        13,
        14,
        22
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000012,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_45000002,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_45000002
      };
      // The battle-type events use a clip name that differs from the event type.
      result = "normalbattle";
      window_text = "魔物に遭遇！\n戦闘に突入！";
    }
    if (event_type == "rare")
    {
      frames = new List<int>
      {
        1,
        13,
        14,
        15,
        22
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_45000002,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000012,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20081802,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_45000002
      };
      result = "rarebattle";
      window_text = "怪しい魔物を発見！\n戦闘に突入！";
    }
    if (event_type == "boss")
    {
      frames = new List<int>
      {
        1,
        16,
        30,
        31,
        32,
        33
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000015,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20080201,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20050402,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21011104,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000012
      };
      result = "bossbattle";
      window_text = "強大な魔物に遭遇！\n戦闘に突入！";
    }
    if (event_type == "defcon")
    {
      frames = new List<int>
      {
        1,
        15,
        16,
        17,
        37
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21011104,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_25010601,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000012,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21011104
      };
      result = "defconbattle";
      window_text = "警戒中の魔物に遭遇！\n戦闘に突入！";
    }
    if (event_type == "door")
    {
      frames = new List<int>
      {
        1,
        10,
        20,
        31,
        32,
        33
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20040701,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20071001,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20080201,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20000101,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000012
      };
      result = "floorbossbattle";
      window_text = "手強そうな魔物に遭遇！\n戦闘に突入！";
    }
    if (event_type == "litebattle")
    {
      frames = new List<int>
      {
        1,
        8,
        14,
        23,
        27
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_45000002,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_45000002,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20000101,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21010102
      };
      result = "litebattle";
      // The box line is added only when "boxes" is present and holds at least one entry; otherwise
      // only the first line is shown.
      if (eventDic.ContainsKey("boxes"))
      {
        JsonCollection jsonCollection = (JsonCollection)eventDic["boxes"];
        if (jsonCollection.Count > 0)
        {
          window_text = "魔物を撃退！\n宝箱を入手した";
        }
        else
        {
          window_text = "魔物を撃退！";
        }
      }
      else
      {
        window_text = "魔物を撃退！";
      }
    }
    if (event_type == "track")
    {
      frames = new List<int>
      {
        1,
        14,
        16,
        17,
        32
      };
      codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
      {
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_60000015,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21011104,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20071002,
        Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_21011104
      };
      result = "track";
      window_text = "巨大な足跡…\n強敵が近くにいるようだ";
    }
    // The text is written while it is still transparent and is revealed by the fade in Playloop.
    text.text = window_text;
    return result;
  }

  /// <summary>
  /// Three dungeon ids choose a floor clip. Any other id leaves the clip name empty, and it is
  /// still passed to baseLWF.
  /// </summary>
  private void setBaseEffect(string _dungeonID)
  {
    string movieClip = string.Empty;
    if (_dungeonID == "1101")
    {
      movieClip = "floor_1";
    }
    if (_dungeonID == "1201")
    {
      movieClip = "floor_3";
    }
    if (_dungeonID == "1301")
    {
      movieClip = "floor_2";
    }
    if (baseLWF != null)
    {
      baseLWF.setMovieClipName(movieClip);
      baseLWF.Init();
    }
  }

  /// <summary>
  /// The window clip is initialized before the floor wait, so both clips advance together. Each
  /// loop polls the clip frame once per rendered frame via yield return null.
  /// </summary>
  private IEnumerator Playloop(string _effectName)
  {
    if (windowLWF != null)
    {
      windowLWF.Init();
    }
    if (baseLWF != null)
    {
      bool isPlay = true;
      while (isPlay)
      {
        // Once the floor clip reaches frame 4 it is parked on frame 5. PlayEndAction_Finalize
        // later resumes it from there.
        if (baseLWF.getCurrentFrame() >= 4)
        {
          baseLWF.GotoAndStop(5);
          isPlay = false;
        }
        yield return null;
      }
    }
    if (effectLWF != null)
    {
      effectLWF.setMovieClipName(_effectName);
      effectLWF.Init();
      // The schedule is registered after Init and before PlayEndAction_Init starts the clip.
      if (frames != null && codes != null)
      {
        effectLWF.setSoundsDungeon(frames.ToArray(), codes.ToArray());
      }
      // The handler is attached before PlayEndAction_Init, so PlayEndAction_Finalize is wired up
      // before playback starts.
      effectLWF.FinalizeEvent += PlayEndAction_Finalize;
      effectLWF.PlayEndAction_Init();
    }
    if (windowLWF != null)
    {
      bool isWindowPlay = true;
      float alp = 0f;
      while (isWindowPlay)
      {
        // From window frame 4 on, alpha rises by 0.125 per rendered frame and reaches full opacity
        // after 8 frames.
        if (windowLWF.getCurrentFrame() >= 4)
        {
          alp += 0.125f;
          if (alp >= 1f)
          {
            alp = 1f;
          }
          text.color = new Color(1f, 1f, 1f, alp);
        }
        // The window is held on frame 15, which ends the coroutine. The effect clip keeps playing
        // until it finishes on its own.
        if (windowLWF.getCurrentFrame() >= 14)
        {
          windowLWF.GotoAndStop(15);
          isWindowPlay = false;
        }
        yield return null;
      }
    }
  }

  /// <summary>
  /// The floor and window clips are resumed and the text hidden only when someone listens to
  /// FinalizeEvent. The object is destroyed either way.
  /// </summary>
  private void PlayEndAction_Finalize(string _name)
  {
    if (this.FinalizeEvent != null)
    {
      baseLWF.GoToAndPlay(5);
      windowLWF.GoToAndPlay(15);
      text.color = new Color(1f, 1f, 1f, 0f);
      this.FinalizeEvent();
    }
    UnityEngine.Object.Destroy(base.gameObject);
  }

  /// <summary>
  /// Plays the named clip once and destroys the object when it ends.
  /// </summary>
  public void sp_dungeon_Init(string _event_type)
  {
    sp_dungeon_SetEffect(_event_type);
  }

  /// <summary>
  /// Same setup as sp_dungeon_Init, but the clip is started with Play instead of
  /// PlayEndAction_Init.
  /// </summary>
  public void sp_dungeon_LoopInit(string _event_type)
  {
    sp_dungeon_SetEffect(_event_type, "loop");
  }

  /// <summary>
  /// The end handler is attached in both modes, and the schedule is set after Init and before
  /// playback starts.
  /// </summary>
  private void sp_dungeon_SetEffect(string _event_type, string _lwftype = "")
  {
    if (effectLWF != null && !string.IsNullOrEmpty(_event_type))
    {
      effectLWF.setMovieClipName(_event_type);
      effectLWF.Init();
      effectLWF.FinalizeEvent += PlayEndAction_sp_dungeon_Finalize;
      switch (_event_type)
      {
        case "warp_start":
          frames = new List<int>
          {
            11,
            14
          };
          codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
          {
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20021004,
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_26010202
          };
          break;
        case "warp_end":
          frames = new List<int>
          {
            4
          };
          codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
          {
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20080902
          };
          break;
        // These four names assign no schedule, so whatever frames and codes already hold is used,
        // or none at all on a fresh instance.
        case "battle_transition_normal":
        case "battle_transition_rare":
        case "dungeon_nextarea1":
        case "dungeon_nextarea2":
          break;
        case "sp_dungeon_start":
          frames = new List<int>
          {
            8
          };
          codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
          {
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_QUESTSTART
          };
          break;
        case "sp_dungeon_end":
          frames = new List<int>
          {
            8
          };
          codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
          {
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_QUESTEND
          };
          break;
        case "mission_star1_normal":
        case "mission_star2_normal":
        case "mission_star3_normal":
          frames = new List<int>
          {
            7,
            29,
            30,
            63
          };
          codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
          {
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_27010603,
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30802001,
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30901100,
            Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30710200
          };
          break;
      }
      // Names not listed in the switch also fall here with the schedule unchanged.
      if (frames != null && codes != null)
      {
        effectLWF.setSoundsDungeon(frames.ToArray(), codes.ToArray());
      }
      if (_lwftype == "loop")
      {
        effectLWF.Play();
      }
      else
      {
        effectLWF.PlayEndAction_Init();
      }
    }
  }

  /// <summary>
  /// Unlike PlayEndAction_Finalize, this touches no other clip before raising the event and
  /// destroying the object.
  /// </summary>
  private void PlayEndAction_sp_dungeon_Finalize(string _name)
  {
    if (this.FinalizeEvent != null)
    {
      this.FinalizeEvent();
    }
    UnityEngine.Object.Destroy(base.gameObject);
  }

  /// <summary>
  /// The offset variants shift the object before the clip is chosen; the plain variants leave its
  /// position as it is.
  /// </summary>
  public void sp_dungeon_fairy_OffsetInit(string _fairy_type, Vector2 _offset)
  {
    setOffset(_offset);
    sp_dungeon_fairy_SetEffect(_fairy_type);
  }

  public void sp_dungeon_fairy_Init(string _fairy_type)
  {
    sp_dungeon_fairy_SetEffect(_fairy_type);
  }

  public void sp_dungeon_fairyloop_OffsetInit(string _fairy_type, Vector2 _offset)
  {
    setOffset(_offset);
    sp_dungeon_fairy_SetEffect(_fairy_type, "loop");
  }

  public void sp_dungeon_fairyloop_Init(string _fairy_type)
  {
    sp_dungeon_fairy_SetEffect(_fairy_type, "loop");
  }

  /// <summary>
  /// In loop mode the clip only plays: no end handler and no sound schedule are set. In one-shot
  /// mode the schedule is set after PlayEndAction_Init has been called.
  /// </summary>
  private void sp_dungeon_fairy_SetEffect(string _fairy_type, string _playtype = "")
  {
    if (effectLWF != null && !string.IsNullOrEmpty(_fairy_type))
    {
      effectLWF.setMovieClipName(_fairy_type);
      effectLWF.Init();
      if (_playtype == "loop")
      {
        effectLWF.Play();
      }
      else
      {
        effectLWF.FinalizeEvent += PlayEndAction_sp_dungeon_fairy_Finalize;
        effectLWF.PlayEndAction_Init();
        switch (_fairy_type)
        {
          case "fairy_start":
            frames = new List<int>
            {
              1
            };
            codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
            {
              Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30900014
            };
            break;
          case "fairy_end":
            frames = new List<int>
            {
              1,
              15
            };
            codes = new List<Brirezo.Types.SystemSoundType.CodesDungeon>
            {
              Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_30801400,
              Brirezo.Types.SystemSoundType.CodesDungeon.DUNGEON_20060302
            };
            break;
        }
        if (frames != null && codes != null)
        {
          effectLWF.setSoundsDungeon(frames.ToArray(), codes.ToArray());
        }
      }
    }
  }

  /// <summary>
  /// Raises FinalizeEvent, not FairyText_FinalizeEvent, and then destroys the object.
  /// </summary>
  private void PlayEndAction_sp_dungeon_fairy_Finalize(string _name)
  {
    if (this.FinalizeEvent != null)
    {
      this.FinalizeEvent();
    }
    UnityEngine.Object.Destroy(base.gameObject);
  }

  /// <summary>
  /// Destroys the object without raising either event.
  /// </summary>
  public void Delete()
  {
    UnityEngine.Object.Destroy(base.gameObject);
  }

  /// <summary>
  /// The message embeds the quantity, so 12 wood gives a second line containing 12. An unlisted
  /// resource type keeps the previous window_text, which is empty on a fresh instance.
  /// </summary>
  public void Fairy_RresourceText_Init(string _resourceType, int _quantity, Vector2 _offset)
  {
    if (text != null)
    {
      text.color = new Color(1f, 1f, 1f, 0f);
    }
    setOffset(_offset);
    switch (_resourceType)
    {
      case "food":
        window_text = $"ルカが食べ物を発見！\n食料 {_quantity} を入手した";
        break;
      case "wood":
        window_text = $"ルカが資材を発見！\n木材 {_quantity} を入手した";
        break;
      case "stone":
        window_text = $"ルカが資材を発見！\n石材 {_quantity} を入手した";
        break;
      case "iron":
        window_text = $"ルカが資材を発見！\n鉄材 {_quantity} を入手した";
        break;
      case "money":
        window_text = $"ルカが光るものを発見！\n{_quantity} ゴールドを入手した";
        break;
    }
    // Stopping by name first means a repeated call restarts the fade instead of running two copies
    // of FairyTextInit at once.
    StopCoroutine("FairyTextInit");
    StartCoroutine("FairyTextInit");
  }

  /// <summary>
  /// A fixed message with no rarity branch; _rarity is not read.
  /// </summary>
  public void Fairy_BoxText_Init(int _rarity, Vector2 _offset)
  {
    if (text != null)
    {
      text.color = new Color(1f, 1f, 1f, 0f);
    }
    setOffset(_offset);
    window_text = "ルカがお宝を発見！\n宝箱を入手した";
    StopCoroutine("FairyTextInit");
    StartCoroutine("FairyTextInit");
  }

  /// <summary>
  /// Uses the same fade as Playloop and then holds the window for 0.8 seconds before finishing.
  /// With no windowLWF the text is set but stays as the caller left it, and nothing calls
  /// FairyText_Finalize.
  /// </summary>
  private IEnumerator FairyTextInit()
  {
    text.text = window_text;
    if (windowLWF != null)
    {
      windowLWF.Init();
    }
    float WaitTime = 0.8f;
    float waitTimer = 0f;
    if (windowLWF != null)
    {
      bool isWindowPlay = true;
      float alp = 0f;
      while (isWindowPlay)
      {
        if (windowLWF.getCurrentFrame() >= 4)
        {
          alp += 0.125f;
          if (alp >= 1f)
          {
            alp = 1f;
          }
          text.color = new Color(1f, 1f, 1f, alp);
        }
        if (windowLWF.getCurrentFrame() >= 14)
        {
          windowLWF.GotoAndStop(15);
          // The timer counts only after frame 14 is reached, so at 60 fps the hold lasts about 48
          // frames. GotoAndStop(15) is re-issued on each of those frames.
          waitTimer += Time.deltaTime;
          if (waitTimer >= WaitTime)
          {
            isWindowPlay = false;
            FairyText_Finalize();
          }
        }
        yield return null;
      }
    }
  }

  /// <summary>
  /// Destroys the object whether or not anyone listens to the event.
  /// </summary>
  private void FairyText_Finalize()
  {
    if (this.FairyText_FinalizeEvent != null)
    {
      this.FairyText_FinalizeEvent();
    }
    UnityEngine.Object.Destroy(base.gameObject);
  }
}
