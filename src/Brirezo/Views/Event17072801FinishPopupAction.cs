/*
 * Shows a bake result by picking one of three windows according to which key Before holds:
 * equipment, item or magic_stone, checked in that order. The equipment branch loads the before and
 * after stats into two FinishEquipment windows, marks each of seven standard parameters with an
 * up, down or equal arrow code and its difference, then calls StartSwich on the after window. The
 * item and stone branches pass their dictionaries to their window's WindowInit. A positive
 * BakeSkip shows the skip count, and each branch wires its own confirm button to close the popup.
 */
using System.Collections;
using System.Collections.Generic;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Extensions;
using Or.DI;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
    public class Event17072801FinishPopupAction : Action<Event17072801FinishPopupView>
    {
        private Event17072801FinishPopupAction.Args m_Args;

        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
        {
            m_Args = eventData.args as Event17072801FinishPopupAction.Args;
            // Because the keys are tested in order, a Before holding both equipment and item takes
            // the equipment branch. If none of the keys match, no window is activated and no close
            // listener is added.
            if(m_Args.Before.ContainsKey("equipment")){
                view.EquipmentWindowObj.SetActive(true);
                view.ItemWindowObj.SetActive(false);
                view.StoneWindowObj.SetActive(false);
                if(m_Args.BakeSkip > 0){
                    view.skipMagic_Equipments.gameObject.SetActive(true);
                    view.text_skipMagic_Equipment.text = m_Args.BakeSkip.ToString();
                }

                JsonDictionary AfterDict = (JsonDictionary)m_Args.After["equipment"];
                JsonDictionary BeforeDict = (JsonDictionary)m_Args.Before["equipment"];
                view.BeforeWindow.WindowClear();
                view.BeforeWindow.setWindowParams(BeforeDict);
                view.AfterWindow.WindowClear();
                view.AfterWindow.setWindowParams(AfterDict);
                // Indices 0 to 6 are compared, and the arrows are set before StartSwich. For
                // example, before 120 and after 135 give arrow code 1 and difference 15.
                for(int i=0;i<7;i++){
                    view.AfterWindow.setStandardParamArrow(i, this.StandardParam_BigOrSmall_Before_After(i));
                    view.AfterWindow.setStandardParam_differential(i, this.StandardParam_Differential(i));
                }
                view.AfterWindow.StartSwich();
                for(int i=0;i<8;i++){
                    this.EffectParam_BigOrSmall_Before_After(i);
                }
                view.confirmButton.onClick.AddListener(this.OnClickClose);
            }else if(m_Args.Before.ContainsKey("item")){
                view.EquipmentWindowObj.SetActive(false);
                view.ItemWindowObj.SetActive(true);
                view.StoneWindowObj.SetActive(false);
                if(m_Args.BakeSkip > 0){
                    view.skipMagic_Items.gameObject.SetActive(true);
                    view.text_skipMagic_Item.text = m_Args.BakeSkip.ToString();
                }

                JsonDictionary AfterDict = (JsonDictionary)m_Args.After["item"];
                JsonDictionary BeforeDict = (JsonDictionary)m_Args.Before["item"];
                view.ItemWindow.WindowInit(BeforeDict,AfterDict);
                view.ItemConfirmButton.onClick.AddListener(this.OnClickClose);
            }else if(m_Args.Before.ContainsKey("magic_stone")){
                view.EquipmentWindowObj.SetActive(false);
                view.ItemWindowObj.SetActive(false);
                view.StoneWindowObj.SetActive(true);
                if(m_Args.BakeSkip > 0){
                    view.skipMagic_Stones.gameObject.SetActive(true);
                    view.text_skipMagic_Stone.text = m_Args.BakeSkip.ToString();
                }

                JsonDictionary AfterDict = (JsonDictionary)m_Args.After["item"];
                view.StoneWindow.WindowInit(AfterDict);
                view.StoneConfirmButton.onClick.AddListener(this.OnClickClose);
            }
            yield break ;
        }

        private void OnClickClose()
        {
            base.RemoveSelf(new Event17072801FinishPopupAction.Result());
        }

        /// <summary>
        /// Returns 1 when the after value is larger, 2 when it is smaller and 0 when they are
        /// equal, logging both values to the Unity console; resultStr stays "save" when they are
        /// equal.
        /// </summary>
        private int StandardParam_BigOrSmall_Before_After(int _id){
            int result=0;
            string resultStr = "save";

            if(view.AfterWindow.getStandardParam(_id) > view.BeforeWindow.getStandardParam(_id)){
                result = 1;
                resultStr = "Up";
            }else if(view.AfterWindow.getStandardParam(_id) < view.BeforeWindow.getStandardParam(_id)){
                result = 2;
                resultStr = "Down";
            }else{
                result = 0;
            }
            Debug.Log(_id.ToString()+" ] Before : "+view.BeforeWindow.getStandardParam(_id)+" -> After : "+view.AfterWindow.getStandardParam(_id)+" | "+resultStr);

            return result;
        }

        /// <summary>
        /// Signed after minus before, so a drop is negative; for example, 50 to 40 gives -10.
        /// </summary>
        private int StandardParam_Differential(int _id){
            int result=0;

            result = view.AfterWindow.getStandardParam(_id) - view.BeforeWindow.getStandardParam(_id);

            return result;
        }

        /// <summary>
        /// First classifies which sides are nonzero: 0 for neither, 1 for after only, 2 for before
        /// only, 3 for both. Only with both nonzero does it compare them, returning 1 for up, 2 for
        /// down and 0 otherwise. So before 0 and after 5 yields 0, not 1.
        /// </summary>
        private int EffectParam_BigOrSmall_Before_After(int _id)
        {
            
            int resultA=0;

            if(view.AfterWindow.getEffectParam(_id) == 0 && view.BeforeWindow.getEffectParam(_id) == 0){
                resultA=0;
            }
            if(view.AfterWindow.getEffectParam(_id) != 0 && view.BeforeWindow.getEffectParam(_id) == 0){
                resultA=1;
            }
            if(view.AfterWindow.getEffectParam(_id) == 0 && view.BeforeWindow.getEffectParam(_id) != 0){
                resultA=2;
            }
            if(view.AfterWindow.getEffectParam(_id) != 0 && view.BeforeWindow.getEffectParam(_id) != 0){
                resultA=3;
            }

            int result=0;

            if(resultA == 3){
                if(view.AfterWindow.getEffectParam(_id) > view.BeforeWindow.getEffectParam(_id)){
                    result = 1;
                }else if(view.AfterWindow.getEffectParam(_id) < view.BeforeWindow.getEffectParam(_id)){
                    result = 2;
                }else{
                    result = 0;
                }
            }else{
                result = 0;
            }
            return result;
        }

        public class Result : ActionResult
        {
            public Result()
            {
            }
        }

        /// <summary>
        /// Before and After are keyed by equipment, item or magic_stone. BakeSkip defaults to 0,
        /// which leaves the skip display untouched.
        /// </summary>
        public class Args : ActionArgs
        {
            public readonly JsonDictionary Before;
            public readonly JsonDictionary After;
            public readonly int BakeSkip;

            public Args(JsonDictionary _Before, JsonDictionary _After, int _BakeSkip = 0 )
            {
               	this.Before = _Before;
                this.After = _After;
                BakeSkip = _BakeSkip;
            }
        }
    }
}
