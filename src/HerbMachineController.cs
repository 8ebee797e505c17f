/*
 * Drives a drink-machine UI scene built from LWF animation prefabs parented under DrinkMakerRoot.
 * A repeating coroutine spawns the first production stage at an interval set from the herb count,
 * and each stage's finalize callback spawns the next one, so one spawn grows into a five-clip
 * chain with sound effects. It also manages a single herb-harvest animation, whose rare variant is
 * chosen when it is readied and replayed on harvest. It likewise manages a single herb-stock
 * animation, whose mode picks its clip and whose end handlers destroy it. The two tracked LWFPX
 * fields act as one-instance-at-a-time guards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Brirezo.Components.UI;
using System;
using Brirezo.Types;
using Or.DI;
using Brirezo.Services;

public class HerbMachineController : MonoBehaviour
{
    [SerializeField]
    private GameObject DrinkMakerLwf;
    [SerializeField]
    private GameObject DrinkMakerLwfAdd;
    [SerializeField]
    private Transform DrinkMakerRoot;

    /// <summary>
    /// BaseTime is the spawn interval at rate 1; limitTime is the floor that any computed interval
    /// is clamped to.
    /// </summary>
    private float BaseTime = 2.0f;
    /// <summary>
    /// Seconds between spawns. DrinkMaking reads it every frame, so a ChangeMakeSpeed call takes
    /// effect on the loop that is already running.
    /// </summary>
    private float makeTimer = 2.0f;
    private float limitTime = 0.5f;
    /// <summary>
    /// Keeps repeated DrinkMakeInit calls from restarting the loop; DrinkMakeStop clears it.
    /// </summary>
    private bool isMake = false;

    [SerializeField]
    private GameObject HerbFromBagLwf;
    [SerializeField]
    private GameObject HerbGetLwf;
    /// <summary>
    /// The tracked harvest animation. Null means none exists, so HerbGetReady may create one; the
    /// finalize handler sets it back to null.
    /// </summary>
    private Or.UI.LWFPX HerbGet_lwfpx = null;
    /// <summary>
    /// Rare variant picked in HerbGetReady and reused in HerbGetHervest as the movie clip index to
    /// switch to; it is 0 for a normal herb.
    /// </summary>
    private int rareState = 0;
    [SerializeField]
    private GameObject HerbStockLwf;
    /// <summary>
    /// The single tracked herb-stock animation; every HerbStock method checks or replaces it.
    /// </summary>
    private Or.UI.LWFPX HerbStock_lwfpx = null;

    public void DrinkMakeInit()
    {
        if (!this.isMake)
        {
            this.isMake = true;
            // StopCoroutine with a string only stops coroutines that were started with the same
            // string, so both calls use the name.
            StopCoroutine("DrinkMaking");
            StartCoroutine("DrinkMaking");
        }
    }

    public void DrinkMakeStop()
    {
        this.isMake = false;
        StopCoroutine("DrinkMaking");
    }

    /* ハーブの数による製造速度の変更 */
    public void ChangeMakeSpeed(int _rate = 1) //0 ~ 1 ~ 3 ~ 5 ~ 10 ~ 15 ~ 20
    {
        // Bands are 1, 2–3, 4–5, 6–9, 10–15 and 16–19. Example: rate 4 falls in the 3–5 band,
        // giving 2.0 × 0.7 = 1.4 s between spawns; rate 12 gives 1.0 s; anything above 19 goes
        // straight to 0.5 s.
        if (_rate <= 1) makeTimer = BaseTime;                       // 現状に則しているため(0ハーブは機械動かさない)
        else if ((1 < _rate) && (_rate <= 3)) makeTimer = BaseTime*0.8f;
        else if ((3 < _rate) && (_rate <= 5)) makeTimer = BaseTime*0.7f;
        else if ((5 < _rate) && (_rate <= 9)) makeTimer = BaseTime*0.6f;
        else if ((9 < _rate) && (_rate <= 15)) makeTimer = BaseTime*0.5f;
        else if ((15 < _rate) && (_rate <= 19)) makeTimer = BaseTime*0.4f;
        else if (_rate > 19) makeTimer = limitTime;
        // With BaseTime at 2.0 the smallest band result is 0.8 s, so this clamp only takes effect
        // if BaseTime is lowered.
        if (makeTimer <= limitTime) makeTimer = limitTime;
    }


    /// <summary>
    /// Runs until it is stopped by name from outside, because its local flag is never cleared.
    /// Elapsed time builds up frame by frame; once it reaches makeTimer it resets to zero, dropping
    /// any overshoot, and the belt conveyor stage is spawned.
    /// </summary>
    IEnumerator DrinkMaking()
    {
        bool isMake = true;
        float timer = 0.0f;
        while (isMake)
        {
            timer += Time.deltaTime;
            if (timer >= makeTimer)
            {
                timer = 0.0f;
                DrinkMake("drink_maker_1_beltconveyor");
            }
            yield return null;
        }
    }

    /// <summary>
    /// Spawns one stage clip centred in DrinkMakerRoot and subscribes OnMakerFinalize, so the
    /// clip's end starts the next stage. Frame waits and sound codes go to setSounds as arrays
    /// paired by index; only the elevator and bottle stages get an entry, and other stages pass
    /// empty arrays.
    /// </summary>
    private void DrinkMake(string _clipname = "drink_maker_1_beltconveyor")
    {
        GameObject obj = GameObject.Instantiate(DrinkMakerLwf) as GameObject;
        obj.transform.SetParent(DrinkMakerRoot);
        RectTransform rectT = obj.GetComponentInChildren<RectTransform>();
        rectT.anchoredPosition3D = Vector3.zero;
        Or.UI.LWFPX lwfpx = obj.GetComponent<Or.UI.LWFPX>();
        lwfpx.setMovieClipName(_clipname);
        lwfpx.Init();
        lwfpx.FinalizeEvent += OnMakerFinalize;


        List<int> _waitFrameList = new List<int>();
        List<Brirezo.Types.SystemSoundType.Codes> _soundList = new List<Brirezo.Types.SystemSoundType.Codes>();
        switch (_clipname)
        {
            case "drink_maker_2_elevator":
                _waitFrameList.Add(12);
                _soundList.Add(Brirezo.Types.SystemSoundType.Codes.EVENT17053101_MIST);
                break;
            case "drink_maker_5_bottle":
                _waitFrameList.Add(8);
                _soundList.Add(Brirezo.Types.SystemSoundType.Codes.EVENT17053101_DRINKSET);
                break;
            default:
                break;
        }

        lwfpx.setSounds(_waitFrameList.ToArray(), _soundList.ToArray());


        lwfpx.PlayEndAction_Init();
    }
    /// <summary>
    /// Works like DrinkMake but uses the DrinkMakerLwfAdd prefab and makes no setSounds call; only
    /// the beaker stage uses it.
    /// </summary>
    private void DrinkMakeAdd(string _clipname = "drink_maker_1_beltconveyor")
    {
        GameObject obj = GameObject.Instantiate(DrinkMakerLwfAdd) as GameObject;
        obj.transform.SetParent(DrinkMakerRoot);
        RectTransform rectT = obj.GetComponentInChildren<RectTransform>();
        rectT.anchoredPosition3D = Vector3.zero;
        Or.UI.LWFPX lwfpx = obj.GetComponent<Or.UI.LWFPX>();
        lwfpx.setMovieClipName(_clipname);
        lwfpx.Init();
        lwfpx.FinalizeEvent += OnMakerFinalize;
        lwfpx.PlayEndAction_Init();
    }

    /// <summary>
    /// The chain runs belt → elevator → pot → beaker → bottle, and each step plays its sound as the
    /// next clip begins. The bottle clip, or any unknown name, falls to default, so a chain ends
    /// after five clips; the string passed here must match the names given to setMovieClipName.
    /// </summary>
    public void OnMakerFinalize(string _clipname)
    {
        switch (_clipname)
        {
            case "drink_maker_1_beltconveyor":
                DrinkMake("drink_maker_2_elevator");
                Brirezo.Services.SoundService soundService = Or.DI.Container.Get<Brirezo.Services.SoundService>();
                soundService.Se.Play(SystemSoundType.Codes.SYNTHESIS_MATERIAL_DROPDOWN, true);
                break;
            case "drink_maker_2_elevator":
                DrinkMake("drink_maker_3_pot");
                Brirezo.Services.SoundService soundService1 = Or.DI.Container.Get<Brirezo.Services.SoundService>();
                soundService1.Se.Play(SystemSoundType.Codes.ROLLOVER, true);
                break;
            case "drink_maker_3_pot":
                DrinkMakeAdd("drink_maker_4_beaker");
                break;
            case "drink_maker_4_beaker":
                DrinkMake("drink_maker_5_bottle");
                Brirezo.Services.SoundService soundService2 = Or.DI.Container.Get<Brirezo.Services.SoundService>();
                soundService2.Se.Play(SystemSoundType.Codes.EVENT17053101_DRINKLANDING, true);
                break;
            default:
                break;
        }
    }

    public void HerbFromBagInit()
    {
        // Plays the bag clip 32 units above the root centre. No finalize handler is attached, so
        // nothing here tracks or removes it.
        GameObject obj = Instantiate(HerbFromBagLwf) as GameObject;
        obj.transform.SetParent(DrinkMakerRoot);
        RectTransform rectT = obj.GetComponentInChildren<RectTransform>();
        rectT.anchoredPosition3D = new Vector3(0, 32, 0);
        Or.UI.LWFPX lwfpx = obj.GetComponent<Or.UI.LWFPX>();
        lwfpx.Init();
        lwfpx.PlayStopInit();
    }

    /// <summary>
    /// Does nothing unless HerbGetReady has created the animation and it has not finished yet. It
    /// switches to the clip index stored in rareState and plays it through; the finalize handler
    /// then clears the reference.
    /// </summary>
    public void HerbGetHervest()
    {
        if (HerbGet_lwfpx != null)
        {
            HerbGet_lwfpx.ChangeMC(this.rareState);
            HerbGet_lwfpx.PlayEndAction_Init();
            Brirezo.Services.SoundService soundService = Or.DI.Container.Get<Brirezo.Services.SoundService>();
            soundService.Se.Play(SystemSoundType.Codes.EVENT17053101_HARBGET, true);
        }
    }

    /// <summary>
    /// Clearing the reference lets the next HerbGetReady build a fresh animation.
    /// </summary>
    public void OnHerbGetHervest(string _name)
    {
        HerbGet_lwfpx = null;
    }

    public void HerbGetReady(bool _isRare)
    {
        // Stops a second ready call from stacking another animation or rerolling the rare variant
        // before the harvest.
        if (HerbGet_lwfpx == null)
        {
            GameObject obj = GameObject.Instantiate(HerbGetLwf) as GameObject;
            obj.transform.SetParent(DrinkMakerRoot);
            RectTransform rectT = obj.GetComponentInChildren<RectTransform>();
            rectT.anchoredPosition3D = new Vector3(234, -34, 0);

            string clipName = string.Empty;
            //rareState
            //0 default
            //1 rare1
            //2 rare2
            //3 rare3
            this.rareState = 0;
            if (_isRare)
            {
                // Range(0, 900) returns 0–899. Values 0–299 give rare 1 (300 values), 601–899 give
                // rare 2 (299 values) and 300–600 give rare 3 (301 values), roughly a third each.
                int rand = UnityEngine.Random.Range(0, 900);
                if (rand < 300)
                {
                    this.rareState = 1;
                    clipName = "herb_get_MC_rare_1_stop";
                }
                else if (rand > 600)
                {
                    this.rareState = 2;
                    clipName = "herb_get_MC_rare_2_stop";
                }
                else
                {
                    this.rareState = 3;
                    clipName = "herb_get_MC_rare_3_stop";
                }
            }
            else
            {
                clipName = "herb_get_MC_stop";
            }

            HerbGet_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
            HerbGet_lwfpx.setMovieClipName(clipName);
            HerbGet_lwfpx.Init();
            HerbGet_lwfpx.FinalizeEvent += OnHerbGetHervest;
            HerbGet_lwfpx.Play();
        }
    }

    /// <summary>
    /// With isRestore the tracked animation is destroyed and rebuilt; otherwise the call does
    /// nothing while one already exists. "loop" plays the loop clip, and "start" inits the start
    /// clip with no finish handler. "end" plays the end clip, and OnHerbStockEnd destroys it.
    /// "hold" uses the start clip, then on finish OnHerbStockStart switches it to clip 0 and plays
    /// on.
    /// </summary>
    public void HerbStockInit(string _mode, bool isRestore = false)
    {
        if (isRestore)
        {
            if (HerbStock_lwfpx != null)
            {
                GameObject.Destroy(HerbStock_lwfpx.gameObject);
                HerbStock_lwfpx = null;
            }
        }


        if (HerbStock_lwfpx == null)
        {
            GameObject obj = GameObject.Instantiate(HerbStockLwf) as GameObject;
            obj.transform.SetParent(DrinkMakerRoot);
            RectTransform rectT = obj.GetComponentInChildren<RectTransform>();
            rectT.anchoredPosition3D = new Vector3(0, 66, 0);

            string clipName = string.Empty;
            switch (_mode)
            {
                case "loop":
                    clipName = "herb_into_machine_MC_loop";
                    HerbStock_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
                    HerbStock_lwfpx.setMovieClipName(clipName);
                    HerbStock_lwfpx.Init();
                    HerbStock_lwfpx.Play();
                    break;
                case "end":
                    clipName = "herb_into_machine_MC_end";
                    HerbStock_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
                    HerbStock_lwfpx.setMovieClipName(clipName);
                    HerbStock_lwfpx.Init();
                    HerbStock_lwfpx.FinalizeEvent += OnHerbStockEnd;
                    HerbStock_lwfpx.PlayEndAction_Init();
                    break;
                case "start":
                    clipName = "herb_into_machine_MC_start";
                    HerbStock_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
                    HerbStock_lwfpx.setMovieClipName(clipName);
                    HerbStock_lwfpx.Init();
                    HerbStock_lwfpx.PlayStopInit();
                    break;
                case "hold":
                    clipName = "herb_into_machine_MC_start";
                    HerbStock_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
                    HerbStock_lwfpx.setMovieClipName(clipName);
                    HerbStock_lwfpx.Init();
                    HerbStock_lwfpx.PlayStopInit();
                    HerbStock_lwfpx.FinalizeEvent += OnHerbStockStart;
                    HerbStock_lwfpx.PlayEndAction_Init();
                    break;
                default:
                    break;
            }


        }
    }

    /// <summary>
    /// Switches the existing animation to clip index 1 and plays it out; OnHerbStockEnd destroys it
    /// when it finishes.
    /// </summary>
    public void HerbStockEnd()
    {
        if (HerbStock_lwfpx != null)
        {
            HerbStock_lwfpx.ChangeMC(1);
            HerbStock_lwfpx.FinalizeEvent += OnHerbStockEnd;
            HerbStock_lwfpx.PlayEndAction_Init();
        }
    }

    /// <summary>
    /// The default argument lets this be called directly as well as from FinalizeEvent.
    /// </summary>
    public void OnHerbStockEnd(string _name = "")
    {
        if (HerbStock_lwfpx != null)
        {
            // Destroy is deferred to the end of the frame, so deactivating first hides the object
            // at once.
            HerbStock_lwfpx.gameObject.SetActive(false);
        }

        if (HerbStock_lwfpx != null)
        {
            GameObject.Destroy(HerbStock_lwfpx.gameObject);
            HerbStock_lwfpx = null;
        }
    }

    public void OnHerbStockStart(string _name)
    {
        if (HerbStock_lwfpx != null)
        {
            HerbStock_lwfpx.ChangeMC(0);
            HerbStock_lwfpx.Play();
        }
    }

    /// <summary>
    /// Spawns an independent end clip flagged IsAutoDelete and not stored in HerbStock_lwfpx, then
    /// destroys the tracked animation. The end clip keeps playing after the tracked one is gone,
    /// and a later HerbStockInit can create a new one.
    /// </summary>
    public void HoldHerbStockEnd()
    {
        GameObject obj = GameObject.Instantiate(HerbStockLwf) as GameObject;
        obj.transform.SetParent(DrinkMakerRoot);
        RectTransform rectT = obj.GetComponentInChildren<RectTransform>();
        rectT.anchoredPosition3D = new Vector3(0, 66, 0);


        string clipName = string.Empty;
        clipName = "herb_into_machine_MC_end";
        Or.UI.LWFPX tmp_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
        tmp_lwfpx = obj.GetComponent<Or.UI.LWFPX>();
        tmp_lwfpx.setMovieClipName(clipName);
        tmp_lwfpx.IsAutoDelete = true;
        tmp_lwfpx.Init();
        tmp_lwfpx.PlayStopInit();

        if (HerbStock_lwfpx != null)
        {
            GameObject.Destroy(HerbStock_lwfpx.gameObject);
            HerbStock_lwfpx = null;
        }
    }
}
