/*
 * Service component that offers hooks for reporting purchases, spending and player attributes such
 * as platform, guest and world ids, along with a serialized path setting.
 */
using Brirezo.Core;
using UnityEngine;

namespace Brirezo.Services
{
	public class MetapsService : MonoBehaviour, IService
	{
		[SerializeField]
		private string m_metapsPath;
		
		public void Start()
		{
		}

		#region MetapsAnalyticsSDK

		public void TrackPurchase(string productId, double price, string currency)
		{
		}


		public void TrackSpend(string category, string name, int value)
		{
		}


		public void SetAttribute_Linkage(int value)
		{
		}


		public void SetAttribute_platform()
		{
		}


		public void SetAttribute_PlatformId(string platformId)
		{
		}


		public void SetAttribute_GuestId(string guestId)
		{
		}

		
		public void SetAttribute_WorldId(string worldId)
		{
		}


		public void SetAttribute_LastLogin(string LastLoginDate)
		{
		}

		#endregion

		#region MetapsAPISDK
		
		public void SetUserProfile_ProfileKeyOriginalId(string originalId)
		{
		}

		public void SetAttribute_Evalueation(int evaluationValue)
		{
		}
		
		#endregion

	}
}
