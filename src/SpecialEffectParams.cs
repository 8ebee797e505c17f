/*
 * Hides all the EffectTypeTexts objects, then shows the one indexed by the given EffectTypes
 * value.
 */
using UnityEngine;

public class SpecialEffectParams :MonoBehaviour {
	[System.SerializableAttribute]
	public enum EffectTypes
	{
		anti_features = 0,
		anti_elements
	}

	public GameObject[] EffectTypeTexts;

	public void setTypeText(EffectTypes _type)
	{
		clearTypeText();
		// The array order must match the enum values: element 0 for anti_features, element 1 for
		// anti_elements.
		EffectTypeTexts[(int)_type].SetActive(true);
	}

	public void clearTypeText()
	{
		foreach (var typeObject in EffectTypeTexts) {
			typeObject.SetActive(false);
		}
	}
}
