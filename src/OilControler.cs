/*
 * Lets the user pick an amount with four step buttons and confirm it with an enter button, while
 * showing the remaining item count as sprite digits. The counter is clamped between 0 and
 * LIMIT_VAL and can never exceed the items held. Each step recomputes the remaining count and
 * which buttons are usable. Init wires the listeners; Reset can be called again to change the
 * count and limits. Enter disables all buttons and raises OilEnterEvent with the counter value.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class OilControler : MonoBehaviour {

    public Button EnterButton;
    public OilCounterButton[] CounterButtons;

    /// <summary>
    /// Step for the one buttons; HIGH_VAL is the step for the ten buttons and LIMIT_VAL is the
    /// counter ceiling.
    /// </summary>
    int LOW_VAL = 1;
    int HIGH_VAL = 10;
    int LIMIT_VAL = 30;

    int m_CounterValue = 0;
    int m_ItemsCount = 0;
    /// <summary>
    /// Items left after subtracting the current counter; this drives whether the plus buttons are
    /// enabled.
    /// </summary>
    int m_AfterItemsCount = 0;

    public Text Text_CounterValue;

    public GameObject NumberObj;
    public Transform numberRoot;
    public GameObject[] NumberObjs;
    Image[] numberImages;
    public Sprite[] numberSprite;

    private Action<int> m_ClickEvent;
    public event Action<int> OilEnterEvent
    {
        add { m_ClickEvent += value; }
        remove { m_ClickEvent -= value; }
    }

    public void Init(int _ItemsCount, int _limit = 30, int _min = 1)
    {
        Reset(_ItemsCount,_limit,_min);

        // Listeners are added here, not in Reset, so Reset can be repeated without stacking
        // handlers.
        EnterButton.onClick.AddListener(OnClickEnter);
        foreach (var item in CounterButtons)
        {
            item.Init();
            item.ClickEvent += OnClickCounterButton;
        }
    }

    public void Reset(int _ItemsCount, int _limit = 30, int _min = 1)
    {
        if (_ItemsCount <= 0)
        {
            // With no items, every step button is disabled; the later setCounterButtonActive call
            // only re-enables plus buttons when items remain.
            setCounterButtonAllActive(false);
        }

        LOW_VAL = _min;
        LIMIT_VAL = _limit;

        if (LIMIT_VAL <= HIGH_VAL)
        {
            // A small limit shrinks the ten step, e.g. a limit of 5 makes the ten buttons move by
            // 5; HIGH_VAL never grows back.
            HIGH_VAL = LIMIT_VAL;
        }
        m_ItemsCount = _ItemsCount;
        m_AfterItemsCount = _ItemsCount;
        setnumbers(_ItemsCount);

        // Keeps the carried-over counter from exceeding the new item count.
        if (m_CounterValue >= _ItemsCount)
        {
            m_CounterValue = _ItemsCount;
        }

        setCounterValuetext(m_CounterValue);
        setCounterButtonActive(m_CounterValue, m_AfterItemsCount);
    }

    public void OnClickCounterButton(int _id)
    {
        int val = 0;

        // _id is the ButtonTypes value that OilCounterButton sends as an int.
        OilCounterButton.ButtonTypes cb = (OilCounterButton.ButtonTypes)_id;

        switch (cb)
        { 
            case OilCounterButton.ButtonTypes.TenMinus:
                val = 0 - HIGH_VAL;
                break;
            case OilCounterButton.ButtonTypes.OneMinus:
                val = 0 - LOW_VAL;
                break;
            case OilCounterButton.ButtonTypes.OnePlus:
                val = LOW_VAL;
                break;
            case OilCounterButton.ButtonTypes.TenPlus:
                val = HIGH_VAL;
                break;
        }
        setCounterValue(val);
    }

    //呼び出し処理
    private void setCounterValue(int _count)
    {
        // Example: counter 8, items 12, limit 30, plus ten gives 18, under the limit. Then temp =
        // 12 - 18 = -6, so the counter becomes 12 and remaining becomes 0.
        int beforeCount = m_CounterValue;
        beforeCount += _count;

        if (beforeCount >= LIMIT_VAL)
        {
            beforeCount = LIMIT_VAL;
        }
        if (beforeCount <= 0)
        {
            beforeCount = 0;
        }

        int temp = m_ItemsCount - beforeCount;

        // A negative remainder means the counter overshot the items, so the overshoot is taken
        // back off the counter.
        if (temp < 0)
        {
            beforeCount = temp + beforeCount;
            temp = 0;
        }

        setCounterButtonActive(beforeCount, temp);
        setCounterValuetext(beforeCount);
        // Only the remaining count is updated; the digit sprites are not redrawn on steps.
        m_AfterItemsCount = temp;
    }

    private void setCounterValuetext(int _val)
    {
        // A zero counter cannot be confirmed, so enter is disabled.
        if (_val <= 0)
        {
            _val = 0;
            EnterButton.interactable = false;
        }

        m_CounterValue = _val;
        Text_CounterValue.text = _val.ToString();
    }

    private void setCounterButtonAllActive(bool isActive = false)
    {
        // CounterButtons is indexed by ButtonTypes value, so the array order must follow the enum:
        // TenMinus, OneMinus, TenPlus, OnePlus.
        CounterButtons[(int)OilCounterButton.ButtonTypes.OneMinus].setInteractable(isActive);
        CounterButtons[(int)OilCounterButton.ButtonTypes.TenMinus].setInteractable(isActive);
        CounterButtons[(int)OilCounterButton.ButtonTypes.OnePlus].setInteractable(isActive);
        CounterButtons[(int)OilCounterButton.ButtonTypes.TenPlus].setInteractable(isActive);
    }

    private void setCounterButtonActive(int _counterVal = 0, int _ItemsVal = 0)
    {
        // At zero, minus is off and plus is on only while items remain; between zero and the
        // limit, minus is on and plus follows the remaining items; at the limit, plus is off.
        if (_counterVal <= 0)
        {
            // -
            CounterButtons[(int)OilCounterButton.ButtonTypes.OneMinus].setInteractable(false);
            CounterButtons[(int)OilCounterButton.ButtonTypes.TenMinus].setInteractable(false);
            if (_ItemsVal > 0)
            {
                CounterButtons[(int)OilCounterButton.ButtonTypes.OnePlus].setInteractable(true);
                CounterButtons[(int)OilCounterButton.ButtonTypes.TenPlus].setInteractable(true);
            }
            EnterButton.interactable = false;
        }
        else if (_counterVal > 0 && _counterVal < LIMIT_VAL)
        {
            //4ボタン表示
            // -
            CounterButtons[(int)OilCounterButton.ButtonTypes.OneMinus].setInteractable(true);
            CounterButtons[(int)OilCounterButton.ButtonTypes.TenMinus].setInteractable(true);
            if (_ItemsVal <= 0)
            {
                // +
                CounterButtons[(int)OilCounterButton.ButtonTypes.OnePlus].setInteractable(false);
                CounterButtons[(int)OilCounterButton.ButtonTypes.TenPlus].setInteractable(false);
            }
            else
            {
                // +
                CounterButtons[(int)OilCounterButton.ButtonTypes.OnePlus].setInteractable(true);
                CounterButtons[(int)OilCounterButton.ButtonTypes.TenPlus].setInteractable(true);
            }
            EnterButton.interactable = true;
        }
        else if (_counterVal >= LIMIT_VAL)
        {
            CounterButtons[(int)OilCounterButton.ButtonTypes.OneMinus].setInteractable(true);
            CounterButtons[(int)OilCounterButton.ButtonTypes.TenMinus].setInteractable(true);
            CounterButtons[(int)OilCounterButton.ButtonTypes.OnePlus].setInteractable(false);
            CounterButtons[(int)OilCounterButton.ButtonTypes.TenPlus].setInteractable(false);
            EnterButton.interactable = true;
        }
    }

    private void setnumbers(int _val)
    {
        // Previous digit objects are destroyed before rebuilding, so the digit count can change
        // between resets.
        if (NumberObjs != null)
        {
            for(int i = 0;i < NumberObjs.Length;i++)
            { 
                GameObject.Destroy(NumberObjs[i].gameObject);
            }
            NumberObjs = null;
            numberImages = null;
        }

        if (_val >= 10)
        {
            // Digit count from log10, e.g. 345 gives floor(2.54) + 1 = 3.
            int w = Mathf.FloorToInt(Mathf.Log10(_val)) + 1;
            NumberObjs = new GameObject[w];
            numberImages = new Image[w];

            // Built from the highest index down, so the most significant digit becomes the first
            // child of numberRoot.
            for (int i = w-1;i >= 0; --i)
            {
                NumberObjs[i] = GameObject.Instantiate(NumberObj) as GameObject;
                NumberObjs[i].transform.SetParent(numberRoot);
                numberImages[i] = NumberObjs[i].GetComponent<Image>();
                NumberObjs[i].name = i.ToString();
            }
        }
        else
        {
            NumberObjs = new GameObject[1];
            numberImages = new Image[1];
            NumberObjs[0] = GameObject.Instantiate(NumberObj) as GameObject;
            NumberObjs[0].transform.SetParent(numberRoot);
            numberImages[0] = NumberObjs[0].GetComponent<Image>();
            NumberObjs[0].name = "0";
        }
        setItemsVal(_val);
    }
    
    private void setItemsVal(int _val)
    {

        //初期化
        for (int i = 0; i < numberImages.Length; i++)
        {
            numberImages[i].gameObject.SetActive(false);
        }

        // Zero or negative values show the zero sprite in the single slot.
        if (_val < 1)
        {
            //1桁
            numberImages[0].gameObject.SetActive(true);
            numberImages[0].sprite = numberSprite[0];
        }

        if (_val >= 1 && _val < 10)
        {
            //1桁
            numberImages[0].gameObject.SetActive(true);
            numberImages[0].sprite = numberSprite[_val];
        }
        else if (_val >= 10)
        {
            //複数桁
            int hanni = 1;
            for (int i = 0; i < numberImages.Length; ++i)
            {
                if (_val >= hanni)
                {
                    numberImages[i].gameObject.SetActive(true);
                    // Index 0 is the ones place, e.g. for 345: 345 % 10 = 5, then 34 % 10 = 4,
                    // then 3 % 10 = 3; _val / hanni is already integer division.
                    numberImages[i].sprite = numberSprite[(Mathf.FloorToInt(_val / hanni)) % 10];
                }
                hanni *= 10;
            }
        }
        // The remaining count starts equal to the displayed count.
        m_AfterItemsCount = _val;

    }

    public void OnClickEnter()
    {
        // The buttons stay disabled until a Reset re-evaluates them.
        setCounterButtonAllActive(false);
        EnterButton.interactable = false;
        OilEnter();
    }

    private void OilEnter()
    {
        if (m_ClickEvent != null)
        {
            m_ClickEvent(m_CounterValue);
        }
    }

}
