/*
 * Fills in the quest header on battle result screens: a label, a title text, and a set of title
 * images of which at most one is shown. Initialize shows the numbered label and activates image 0.
 * Initialize2 hides the label and activates the image chosen by a titleImageParams value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views.BattleResult
{
    public class ResultQuestTitle : MonoBehaviour
    {
        /// <summary>
        /// The numeric values are used as indexes into m_titleImages, so QUEST selects element 0
        /// and DUNGEON selects element 1. The array order set in the inspector must match.
        /// </summary>
        public enum titleImageParams
        {
            QUEST = 0,
            DUNGEON
        }
        
        [SerializeField] private Text m_labelUI;
        [SerializeField] private Text m_titleUI;
        [SerializeField] private GameObject[] m_titleImages = null;

        public void Initialize(int stageId, string questName)
        {
            // For stageId 12 the label reads "Quest12".
            m_labelUI.text = string.Format("Quest{0}", stageId);

            m_titleUI.text = questName;

	        int index = 0;
	        // The loop variable is unused; the running index drives the choice, so element 0 is
	        // activated and every later element is deactivated.
	        foreach( GameObject gb in m_titleImages ) {
	            if (index == 0)
	            {
	                m_titleImages[ index ].SetActive( true );
	            }
	            else
	            {
	                m_titleImages[ index ].SetActive( false );
	            }
	            index++;                
	        }

        }
        /// <summary>
        /// With the default argument, element 1 is shown. If the array has fewer entries than the
        /// chosen index plus one, every image ends up hidden.
        /// </summary>
        public void Initialize2(string questCaption, titleImageParams _title = titleImageParams.DUNGEON)
        {
            m_labelUI.gameObject.SetActive(false);

            m_titleUI.text = questCaption;
            
            int index = 0;
            foreach (GameObject gb in m_titleImages)
            {
                if (index == (int)_title)
                {
                    m_titleImages[index].SetActive(true);
                }
                else
                {
                    m_titleImages[index].SetActive(false);
                }
                index++;
            }
        }
    }
}
