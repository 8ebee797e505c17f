/*
 * Swaps the quest background by area id, cross-fading from the current background children to a
 * newly instantiated prefab chosen from the serialized id-to-prefab pairs.
 */
using UnityEngine;
using UniLinq;

namespace Brirezo.Views.Quest
{  
    public class Background : MonoBehaviour
    {
        /// <summary>
		/// IDとPrefab情報を参照するインナークラス
		/// </summary>
		[System.Serializable]
		public class WorldPair
		{
			public int areaId;
			public GameObject prefab;
		}

		/// <summary>
		/// 外部から参照するWorldPairの配列
		/// </summary>
		[SerializeField]
		WorldPair[] m_pairs;

		int oldAreaId = 100;

        /// <summary>
		/// 引数で渡されたIDとPrefabが一致したものを背景に表示
		/// </summary>
		/// <param name="areaId">Area identifier.</param>
		public Coroutine SetBgImg(int areaId)
		{
			// Repeated calls with the same area do nothing; because the field starts at 100, an
			// area id of 100 is skipped on the very first call.
			if(oldAreaId == areaId)
			{
				return null;
			}

			// The id is stored before the lookup, so an id with no matching pair also makes later
			// identical calls return early.
			oldAreaId = areaId;
			
			var bgInfo = m_pairs.Where(i => i.areaId == areaId).FirstOrDefault();
			
			if (bgInfo == null)
				return null;

			if(transform.childCount != 0)
			{
				for(int childNum = 0; childNum < transform.childCount; childNum++)
				{
					// Each old child fades out through BgAnimation and destroys itself once that
					// fade ends.
					transform.GetChild(childNum).gameObject.GetComponent<BgAnimation>().FadeOut();
				}
			}

			var asset = GameObject.Instantiate(bgInfo.prefab);
			var transformtemp = asset.transform;
			transformtemp.SetParent(transform, false);
			asset.GetComponent<BgAnimation>().FadeIn();

			return  null;
        }
    }
}
