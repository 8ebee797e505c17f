/*
 * Keeps icon sprite arrays for weather and time of day and turns status names into enum values,
 * matching case-insensitively, with sunny and daytime as the results for a null or empty name.
 */
using UnityEngine;

public class AreaStatusIcons : MonoBehaviour {

	public enum Weathers{
		cloudy = 0,
		rainstorm ,
		rainy ,
		snowstorm ,
		snowy ,
		sunny
	}

	public enum Times{
		daytime = 0,
		evening ,
		night
	}

	public Sprite[] WeatherIcons;
	public Sprite[] WeatherTextIcons;

	public Sprite[] TimeIcons;
	public Sprite[] TimeTextIcons;

	public Weathers getWeathersId(string _name)
	{
		if (string.IsNullOrEmpty(_name)) return Weathers.sunny;
		string name = _name;
		// Enum.Parse throws ArgumentException for a name that matches no member, so only empty
		// input gets the fallback.
		Weathers names = (Weathers)System.Enum.Parse(typeof(Weathers), name, true);
		return names;
	}

	public Times getTimesId(string _name)
	{
		if (string.IsNullOrEmpty(_name)) return Times.daytime;
		string name = _name;
		Times names = (Times)System.Enum.Parse(typeof(Times), name, true);
		return names;
	}
		

}
