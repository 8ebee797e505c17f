/*
 * Empty view bound to StartAction, which holds all start-screen logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Brirezo.Core;

namespace Brirezo.Views
{
    public class StartView : Brirezo.Core.View
    {
        
    }
}
