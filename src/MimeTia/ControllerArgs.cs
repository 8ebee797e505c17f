///////////////////////////////////////////////////////////////////////////////////
//------------------------------ WARNING ----------------------------------------//
//-- This file is generated automatically. Do not modify it unless you have kown clearly what this file is.--//
///////////////////////////////////////////////////////////////////////////////////
namespace MimeTia
{
	using UnityEngine;

	/// <summary>
	/// Base type for controller arguments. It cannot be created directly.
	/// </summary>
	public abstract class ControllerArgs
	{
		protected ControllerArgs() {}
	}
}
