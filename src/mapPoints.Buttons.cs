/*
 * Inspector-set arrays for map button transforms, per-room info and button sets.
 */
using UnityEngine;

public partial class mapPoints : MonoBehaviour {

	public RectTransform[] mapRectT; // ボタン類の配列

	// 部屋ごとの情報
	public mapPointInfo[] mapPointInfos; // 部屋の情報

	public buttonSet[] buttonSets;
}
