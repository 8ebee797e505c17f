/*
 * Base for the sample actions, adding PrintMethodInfo. It logs the caller's reflected type and
 * method name, taken from the stack frame one level up.
 */
using UnityEngine;
using Brirezo.Core;
using System.Diagnostics;
using System.Reflection;

namespace Brirezo.Views
{
	public abstract class SampleActionBase<TView> : Action<TView> where TView : Brirezo.Core.View
	{
		protected SampleActionBase()
		{
		}

		public void PrintMethodInfo()
		{
			MethodBase methodBase = new StackFrame(1).GetMethod();
			string name = methodBase.ReflectedType.FullName;
			UnityEngine.Debug.Log(string.Format("{0}.{1}", name, methodBase.Name));
		}
	}
}
