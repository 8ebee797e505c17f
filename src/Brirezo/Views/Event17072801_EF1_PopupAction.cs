/*
 * Plays a one-shot LWF effect in a popup. It sets the file and movie clip from the arguments,
 * waits waitTime seconds, initializes the animation, plays a sound, and records the total frame
 * count. Update then compares the current frame with that total each frame; once it is reached,
 * the popup removes itself either automatically or on the next tap.
 */
using Brirezo.Components;
using Brirezo.Components.UI;
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Net;
using Brirezo.Services;
using Or.DI;
using Or.Serialization;
using Or.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Brirezo.Helpers;
using Brirezo.Views.Item;
using Brirezo.Commands;
using Brirezo.Types;

namespace Brirezo.Views
{
    public class Event17072801_EF1_PopupAction : Action<Event17072801_EF1_PopupView>
    {
        public class Args : ActionArgs
        {
        	public readonly string LWFfileName;
        	public readonly string MCName;
        	public readonly bool isAutoDelete;
        	public readonly float waitTime;
            public Args(string LWFfileName, string MCName, bool isAutoDelete, float waitTime)
            {
            	this.LWFfileName = LWFfileName;
            	this.MCName = MCName;
            	this.isAutoDelete = isAutoDelete;
            	this.waitTime = waitTime;
            }
        }
    
     	//引数
     	private Args m_args;
     	private int m_totalFrame;
     	private int m_frameCount;
     	/// <summary>
     	/// Set only after Init, so Update ignores the frames during the waitTime delay.
     	/// </summary>
     	private bool m_isViewLoad;
     	private bool m_isAutoDelete;
     	/// <summary>
     	/// Latches once the last frame is reached and is never cleared.
     	/// </summary>
     	private bool m_isFrameOver;
     	
        protected override IEnumerator OnViewLoad(ViewLoadEvent eventData)
       {
        	m_args = eventData.args as Event17072801_EF1_PopupAction.Args;
        	//自動消去か、ユーザー任意で消すか。
        	if( !m_isAutoDelete) {	
           		view.effectLWF.setIsAutoDelete(false);     
           		view.tapArea.onClick.AddListener(OnClickTapArea);
       		} else {
        		view.effectLWF.setIsAutoDelete(true);     
       		}
        	view.effectLWF.setLWFfileName(m_args.LWFfileName);
        	view.effectLWF.setMovieClipName(m_args.MCName);
			yield return new WaitForSeconds(m_args.waitTime);
			//init
			view.effectLWF.Init();
     		Or.DI.Container.Get<SoundService>().Se.Play (SystemSoundType.Codes.SYNTHESIS_WORDS,true);
			//1*60fps = 一秒 で完了
			m_totalFrame = view.effectLWF.getTotalFrame();
			m_isAutoDelete = m_args.isAutoDelete;
			m_isViewLoad = true;
			
			yield break;
        }
        //自己削除ヘルパー
        private void Update()
        {
        	if( m_isViewLoad && !m_isFrameOver) {
        		m_frameCount = view.effectLWF.getCurrentFrame();
        		if( m_frameCount >= m_totalFrame ) {
        			m_isFrameOver = true;
        		}
        	}
        	if( m_isFrameOver && m_isAutoDelete) {
        		// Cleared before removal, so RemoveSelf runs only once even though Update keeps
        		// being called.
        		m_isAutoDelete = false;
        		AutoDelete();
			}
        }
        private void AutoDelete() {
        	RemoveSelf(null);
        }
	    private void OnClickTapArea() {
	    	// Taps before the effect's last frame are ignored.
	    	if(m_isFrameOver) {
	    		 RemoveSelf(null);
	    	}
	    }
     }
}
