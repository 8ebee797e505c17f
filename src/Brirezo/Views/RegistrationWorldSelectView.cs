/*
 * Holds per-world button prefabs, indexed by world id minus one, and the parent transform for
 * their instances.
 */
using Brirezo.Core;
using Brirezo.Models;
using Brirezo.Services;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
	public class RegistrationWorldSelectView : Core.View
	{
		public GameObject[] WorldButtonObjs;
		public Transform ContentsRoot;
	}
}
