///////////////////////////////////////////////////////////////////////////////////
//------------------------------ WARNING ----------------------------------------//
//-- This file is generated automatically. Do not modify it unless you have kown clearly what this file is.--//
///////////////////////////////////////////////////////////////////////////////////
namespace MimeTia
{
	using UnityEngine;

	/// <summary>
	/// Base type for action arguments, passed to Action.OnViewLoad through EventData.
	/// </summary>
	public abstract class ActionArgs
	{
		protected ActionArgs() {}
	}
}
