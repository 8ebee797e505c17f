/*
 * Sets up one part button of the quest book. Initialize stores the id, loads the part image that
 * matches the type, and forwards each button click as ClickMainStageEvent with this instance.
 */
using System;
using Brirezo.Helpers;
using Or.Net;
using Or.Serialization;
using Or.UI;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brirezo.Components
{
	/// <summary>
	/// クエストブックの部ごとのボタン
	/// </summary>
    public class QuestBookPartContent : MonoBehaviour
    {
        public event Action<QuestBookPartContent> ClickMainStageEvent;

        public Button button;
        public ImageLazyLoader image;
        public int id;

        public void Initialize(string type, int id)
        {
            this.id = id;

            // メインクエストボタン

            switch (type)
            {
                case "main":
                    image.Load(ImageHelper.GetMainQuestPartImagesPath(this.id));
                    break;
                
                case "character":
                    image.Load(ImageHelper.GetQuestBookCharastoryPartPath(this.id));
                    break;
                
                case "event":
                    image.Load(ImageHelper.GetQuestBookEventPartPath(this.id));
                    break;
            }
            
            button.OnClickAsObservable().Subscribe(_ =>
            {
                // Listeners read id from the instance passed here.
                ClickMainStageEvent.Invoke(this);
            });
        }
    }
}
