using UnityEngine;
using Brirezo.Helpers;

/// <summary>
/// 転生アイコン.
/// </summary>
public class TransmigrateIcon : MonoBehaviour {

	/// <summary>
	/// The size mini.
	/// </summary>
	private const int SizeMini = 22;

	/// <summary>
	/// The size.
	/// </summary>
	private const int Size = 40;

	/// <summary>
	/// The icon image object.
	/// </summary>
	public GameObject 			IconImageObj = null;

	/// <summary>
	/// The icon image.
	/// </summary>
	public ImageLazyLoader 		IconImage = null;

	/// <summary>
	/// The set icon identifier.
	/// </summary>
	private int setIconId = 0;

	/// <summary>
	/// Visible the specified _isVisible.
	/// </summary>
	/// <param name="_isVisible">If set to <c>true</c> is visible.</param>
	public void Visible( bool _isVisible ){

		IconImageObj.SetActive( _isVisible );
	}

	/// <summary>
	/// Sets the image.
	/// </summary>
	/// <param name="_migrateCount">Migrate count.</param>
	/// <param name="_isMini">If set to <c>true</c> is mini.</param>
	public void setImage( int _migrateCount, bool _isMini = false ){

		// 前と違うIDのみ変更
		if( setIconId != _migrateCount ){

			// mini
			if( _isMini ){
				
				// The icon ID is cached, so a size change with the same count does not reload or
				// resize the icon.
				string iconPath = GetMiniIconPath(_migrateCount);
				
				IconImage.GetComponent<ImageLazyLoader>().Load(iconPath, -1);
				IconImage.GetComponentInChildren<RectTransform>().sizeDelta = new Vector2( SizeMini, SizeMini );
			}
			// normal
			else {
				
				string iconPath = GetIconPath(_migrateCount);
				
				IconImage.GetComponent<ImageLazyLoader>().Load(iconPath, -1);
				IconImage.GetComponentInChildren<RectTransform>().sizeDelta = new Vector2( Size, Size );
			}
			
			// 前回IDを更新
			setIconId = _migrateCount;
		}
	}

	/// <summary>
	/// For example, count 3 gives "Shared/TransmigrateIcon/Transmigrate_3_mini.png".
	/// </summary>
	public static string GetMiniIconPath( int _migrateCount ){
		return string.Format( "Shared/TransmigrateIcon/Transmigrate_{0}_mini.png", _migrateCount.ToString() );
	}
	
	public static string GetIconPath( int _migrateCount ){
		return string.Format( "Shared/TransmigrateIcon/Transmigrate_{0}.png", _migrateCount.ToString() );
	}
}
