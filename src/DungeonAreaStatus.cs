/*
 * Shows weather and time-of-day icons by filling four UI images from a shared icon set. Each type
 * string is turned into one index that selects both the picture sprite and the text sprite. A null
 * or empty type leaves that pair of images as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonAreaStatus : MonoBehaviour
{
    [SerializeField]
    private Image WeatherIconImage;
    [SerializeField]
    private Image WeatherTextIconImage;
    [SerializeField]
    private Image TimezoneIconImage;
    [SerializeField]
    private Image TimezoneTextIconImage;
    [SerializeField]
    private AreaStatusIcons icons;

    public void SetIcon(string _timezone_type, string _weather_type)
    {
		//  天気　アイコン設定
		if (!string.IsNullOrEmpty(_weather_type))
		{
			// The same index is used for WeatherIcons and WeatherTextIcons, so both arrays must
			// list weathers in the same order.
			WeatherIconImage.sprite = icons.WeatherIcons[(int)icons.getWeathersId(_weather_type)];
			// Opaque white draws the sprite in its own colours at full opacity.
			WeatherIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			// Runs after the sprite is assigned, so the image takes that sprite's pixel size.
			WeatherIconImage.SetNativeSize();


			WeatherTextIconImage.sprite = icons.WeatherTextIcons[(int)icons.getWeathersId(_weather_type)];
			WeatherTextIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			WeatherTextIconImage.SetNativeSize();
		}

		//  時間帯　アイコン設定
		if ( ! string.IsNullOrEmpty(_timezone_type ))
		{
			TimezoneIconImage.sprite = icons.TimeIcons[(int)icons.getTimesId(_timezone_type)];
			TimezoneIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			TimezoneIconImage.SetNativeSize();

			TimezoneTextIconImage.sprite = icons.TimeTextIcons[(int)icons.getTimesId(_timezone_type)];
			TimezoneTextIconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			TimezoneTextIconImage.SetNativeSize();
		}
    }
}
