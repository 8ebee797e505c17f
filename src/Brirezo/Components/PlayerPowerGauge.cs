/*
 * Keeps a slider showing the player's vitality: on Start it registers with the sibling
 * UserServiceObserver, and each user update copies status.vitality into the slider value.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using Brirezo.Models;
using Brirezo.Services;
using Or.DI;

namespace Brirezo.Components
{
	[RequireComponent(typeof(Slider), typeof(UserServiceObserver))]
	public class PlayerPowerGauge : MonoBehaviour
	{
		Slider m_slider;
		void Start()
		{
			m_slider = GetComponent<Slider>();
			UserServiceObserver observer = GetComponent<UserServiceObserver>();
			observer.SetListener(OnUpdateUser);
		}

		void OnUpdateUser()
		{
			UserService service = Container.Get<UserService>();
			m_slider.value = service.status.vitality;
		}
	}
}
