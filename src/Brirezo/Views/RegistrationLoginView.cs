/*
 * Declares no fields; RegistrationLoginAction uses it only as the view that hosts login.
 */
using Brirezo.Models;
using Or.DI;
using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Views
{
	public class RegistrationLoginView : Core.View
	{
	}
}
