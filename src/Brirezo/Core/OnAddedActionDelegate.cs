/*
 * Handler shape for added-action notifications: receives one Action and returns nothing.
 */
using System;
namespace Brirezo.Core
{
	public delegate void OnAddedActionDelegate(Action action);
}
