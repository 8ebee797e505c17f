/*
 * Spawns monsters into a fixed array of slots and places each one on a randomly chosen field at a
 * random spot. It wires each monster's MonsterMove with the slot id and type, and relays its click
 * and destroy events. DestroyMonster starts a type-specific destroy animation; the slot is freed
 * only when the monster's DestroyEvent comes back to OnDestroyMonster.
 */
using UnityEngine;
using System;

public class MonsterController : MonoBehaviour
{

    //const
    private const int monsterIdsLimit = 99;

    [SerializeField]
    private GameObject[] monsterPrefabs;

    [SerializeField]
    private Transform[] Fields;

    public enum FieldTypes
    {
        WALK_1,
        WALK_1_2,
        WALK_1_3,
        WALK_2,
        FLY_1,
        FLY_2,
    }

    public enum MonsterTypes
    {
        SLIME,
        GOLD,
        FAILY,
    }

    public event System.Action<MonsterTypes, int> ClickEvent;
    public event System.Action<MonsterTypes, int> DestroyEvent;

    /// <summary>
    /// The slot index doubles as the monster id that is handed to MonsterMove and comes back in
    /// events.
    /// </summary>
    private GameObject[] monsterObjs = new GameObject[monsterIdsLimit];
    /// <summary>
    /// Next slot to fill. After slot 98 it wraps to 5, so slots 0–4 are only filled on the first
    /// pass.
    /// </summary>
    private int monsterIds = 0;

    public void MonsterInit(MonsterTypes _type)
    {
        // A slot that still holds an earlier monster is overwritten: that object is destroyed
        // immediately, without its destroy animation or DestroyEvent.
        if(monsterObjs[monsterIds] != null)
        {
            Destroy(monsterObjs[monsterIds]);
            monsterObjs[monsterIds] = null;
        }

        // The prefab is chosen by enum value: SLIME 0, GOLD 1, FAILY 2.
        monsterObjs[monsterIds] = Instantiate(monsterPrefabs[(int)_type]) as GameObject;

        switch (_type)
        {
            case MonsterTypes.FAILY:
                // Int Range excludes the maximum, so this gives field 4 or 5, the positions FLY_1
                // and FLY_2 hold in FieldTypes; gold picks from 0–3.
                int rand = UnityEngine.Random.Range(4, 6);
                monsterObjs[monsterIds].transform.SetParent(Fields[rand]);
                break;
            case MonsterTypes.GOLD:
                int rand1 = UnityEngine.Random.Range(0, 4);
                monsterObjs[monsterIds].transform.SetParent(Fields[rand1]);
                break;
            case MonsterTypes.SLIME:
                int slimerand = UnityEngine.Random.Range(0, 1000);
                int pos = 0;
                //スライムは低確率でフィールド3へ行く
                if(slimerand > 500){
                    pos = UnityEngine.Random.Range(0, 4);
                }else{
                    pos = UnityEngine.Random.Range(0, 3);
                }
                monsterObjs[monsterIds].transform.SetParent(Fields[pos]);
                break;
        }


        RectTransform rect = monsterObjs[monsterIds].GetComponentInChildren<RectTransform>();
        // GetComponentInChildren checks the object itself first, so this is the field's own size.
        // x falls anywhere across its width; only fairies get a random height, and walkers stay at
        // y 0.
        float xx = monsterObjs[monsterIds].transform.parent.gameObject.GetComponentInChildren<RectTransform>().sizeDelta.x;
        float yy = monsterObjs[monsterIds].transform.parent.gameObject.GetComponentInChildren<RectTransform>().sizeDelta.y;
        float xxx = UnityEngine.Random.Range(0.0f, xx);
        float yyy = 0.0f;
        if(_type == MonsterTypes.FAILY){
            yyy = UnityEngine.Random.Range(0.0f, yy);
        }
        rect.anchoredPosition3D = new Vector3(xxx, yyy, 0.0f);


        //class
        MonsterMove monsterMove = monsterObjs[monsterIds].GetComponent<MonsterMove>();
        monsterMove.setId(monsterIds);
        monsterMove.setType(_type);
        monsterMove.setButtonListener();
        monsterMove.ClickEvent += OnClickEvent;
        monsterMove.DestroyEvent += OnDestroyMonster;

        switch (_type)
        {
            case MonsterTypes.FAILY:
                monsterMove.RukaWalk1_Init();
                break;
            case MonsterTypes.GOLD:
                // Gold uses the same walk as slime.
                monsterMove.SlimeWalk1_Init();
                break;
            case MonsterTypes.SLIME:
                monsterMove.SlimeWalk1_Init();
                break;
        }

        monsterIds += 1;
        if (monsterIds >= 99) monsterIds = 5;
    }

    public void DestroyMonster(MonsterTypes _type, int _id)
    {

        if (monsterObjs[_id] != null)
        {
            MonsterMove monsterMove = monsterObjs[_id].GetComponent<MonsterMove>();

            switch (_type)
            {
                case MonsterTypes.FAILY:
                    monsterMove.FairyDestroyInit();
                    break;
                case MonsterTypes.GOLD:
                    // Gold and slime share one destroy routine, told apart by this flag.
                    monsterMove.SlimeDestroyInit(true);
                    break;
                case MonsterTypes.SLIME:
                    monsterMove.SlimeDestroyInit(false);
                    break;
            }
        }
    }

    public void OnDestroyMonster(MonsterTypes _type, int _id)
    {
        if (monsterObjs[_id] != null)
        {
            Destroy(monsterObjs[_id]);
            monsterObjs[_id] = null;
        }

        if (DestroyEvent != null)
        {
            DestroyEvent(_type, _id);
        }
    }

    public void OnClickEvent(MonsterTypes _type, int _id)
    {
        if (ClickEvent != null)
        {
            ClickEvent(_type, _id);
        }
    }

}
