/*
 * Drives one bath character. Init picks an LWF movie clip for a rival face or a monster and a
 * matching steam clip, later calls swap the clip by enum index, and enableExIcon shows the icon
 * for the kind set at Init. The order of CharaSetParams matters: isMonster tests a range of it,
 * and ChangeMC receives its integer value.
 */
using UnityEngine;

using Or.UI;

public class BathChara : MonoBehaviour {
	public enum CharaSetParams{
		fujiyama_normal,
		fujiyama_lookaway,
		fujiyama_angry,
		fujiyama_shy,
		fujiyama_smile,
		onsen_pengu,
		onsen_peravi,
		onsen_slime,
		none
	};

	public LWFPX LWF_Chara;
	public LWFPX LWF_Steam;
	public GameObject exIconRival;
	public GameObject exIconMonster;
	public BathCharaScaler chara_scaler;

	private CharaSetParams m_paramKey = CharaSetParams.none;

	/// <summary>
	/// True for onsen_pengu, onsen_peravi and onsen_slime, the values from onsen_pengu up to but
	/// not including none.
	/// </summary>
	public bool isMonster(CharaSetParams _initType) {
		bool isMonster = false;
		if (_initType >= CharaSetParams.onsen_pengu && _initType < CharaSetParams.none) {
			isMonster = true;
		}
		return isMonster;
	}

	public string getMCname(CharaSetParams _initType) {
		string result = string.Empty;
		switch (_initType) {
		case CharaSetParams.fujiyama_normal:
			result = "fujiyama_normal";
			break;
		case CharaSetParams.fujiyama_lookaway:
			result = "fujiyama_lookaway";
			break;
		case CharaSetParams.fujiyama_angry:
			result = "fujiyama_angry";
			break;
		case CharaSetParams.fujiyama_shy:
			result = "fujiyama_shy";
			break;
		case CharaSetParams.fujiyama_smile:
			result = "fujiyama_smile";
			break;
		case CharaSetParams.onsen_pengu:
			result = "onsen_pengu";
			break;
		case CharaSetParams.onsen_peravi:
			result = "onsen_peravi";
			break;
		case CharaSetParams.onsen_slime:
			result = "onsen_slime";
			break;
		// none, and any value outside the enum, maps to an empty clip name.
		default:
			result = string.Empty;
			break;
		}
		return result;
	}
	
	public void Init(CharaSetParams _initType, bool _isSteam=true) {
		m_paramKey = _initType;

		LWF_Chara.setMovieClipName( getMCname(_initType) );
		LWF_Chara.Init();
		
		if(_isSteam){
			setSteam(_initType);
		}
	}
	
	public void setSteam(CharaSetParams _initType) {
		string steam_param = string.Empty;
		if(isMonster(_initType)){
			steam_param = "onsen_monster_steam";
		}
		else{
			steam_param = "fujiyama_steam";
		}
		
		LWF_Steam.setMovieClipName(steam_param);
		LWF_Steam.Init();
	}

	public void ChangeMC(CharaSetParams _initType){
		LWF_Chara.ChangeMC((int)_initType);
	}

	public void enableExIcon(bool _isEnable){
		// Does nothing before Init or for none. ChangeRandomMonster and ChangeRivalFace leave
		// m_paramKey as it is.
		if (m_paramKey != CharaSetParams.none) {
			if (isMonster (m_paramKey)) {
				// monster icon
				exIconMonster.SetActive (_isEnable);
			} else {
				// rival icon
				exIconRival.SetActive (_isEnable);
			}
		}
		return;
	}

	public void ChangeRandomMonster(){
		// The int overload of Range excludes its upper bound, so x runs from 0 to 2999. 0 to 1000
		// gives onsen_pengu (1001 values), 1001 to 2000 gives onsen_peravi, and 2001 to 2999 gives
		// onsen_slime (999 values).
		int x = Random.Range (0, 3000);
		CharaSetParams changedParam = CharaSetParams.onsen_pengu;

		//モンスター種以外ならリターン
		if (!isMonster (changedParam)) {
			return;
		}

		if (x <=1000) {
			changedParam = CharaSetParams.onsen_pengu;
		} else if(x >1000 && x <=2000 ){
			changedParam = CharaSetParams.onsen_peravi;
		} else if(x >2000 && x <=3000 ){
			changedParam = CharaSetParams.onsen_slime;
		}

		LWF_Chara.ChangeMC((int)changedParam);
	}

	public void ChangeRivalFace(CharaSetParams _changed){
		//モンスター種ならリターン
		if ( isMonster (_changed) || _changed == CharaSetParams.none ) {
			return;
		}
		
		LWF_Chara.ChangeMC((int)_changed);
	}
	
	/// <summary>
	/// The argument goes straight to SetActive, so true shows both clips and false hides them.
	/// </summary>
	public void Hide(bool _isEnable){
		LWF_Chara.gameObject.SetActive (_isEnable);
		LWF_Steam.gameObject.SetActive (_isEnable);
	}

	public void CharaClickAction(){
		this.chara_scaler.ButtonScalingInit ();
	}
}
