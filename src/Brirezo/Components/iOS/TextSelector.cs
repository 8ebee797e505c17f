using UnityEngine;
using UnityEngine.UI;

namespace Brirezo.Components.iOS
{
	public class TextSelector : MonoBehaviour
	{
		public Text message;
		[SerializeField,Multiline]private string iPhoneText;
		[Multiline][SerializeField]private string androidText;

		private void Start(){
			Brirezo.Core.Engine engine = Or.DI.Container.Get<Brirezo.Core.Engine>();
			// Only TORVATRA gets the Android text; every other platform, including Google Play, shows
			// the iPhone text.
			if(engine.config.general.SERVICE_PLATFORM == Brirezo.Types.ServicePlatform.TORVATRA){
				message.text = androidText;
			}else{
				message.text = iPhoneText;
			}
		}
	}
}
