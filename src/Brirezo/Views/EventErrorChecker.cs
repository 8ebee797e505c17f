/*
 * Shows an alert for a server result that reports an error and tells the caller whether it did. A
 * top-level error key always alerts and returns true. Otherwise, error_code values 1 to 4 each
 * alert with their own message and return true. Any other code, or no error key at all, returns
 * false with nothing shown. onConfirmed is only handed on to the alert.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Or.DI;
using Brirezo.Services;
using Or.Serialization;

namespace Brirezo.Views
{
  public class EventErrorChecker
  {
    /// <summary>
    /// サーバからエラーが返却された場合アラートを表示し、Trueを返す.
    /// </summary>
    public static bool CheckErrorIfOpenAlert(Or.Serialization.JsonDictionary result, Action onConfirmed)
    {
      if (result.ContainsKey("error"))
      {
        Container.Get<ModalService>().OpenAlert("エラー", "イベント期間外です。マイページに戻ります。", onConfirmed);
        return true;
      }

      if (result.ContainsKey("error_code"))
      {
        // The code is cast to int; for example, 5 matches no case, falls out of the switch and
        // yields false.
        switch ((int)result["error_code"])
        {
        case 1:
          Container.Get<ModalService>().OpenAlert("エラー", "指定された的が存在ません。マイページに戻ります。", onConfirmed);
          return true;

        case 2:
          Container.Get<ModalService>().OpenAlert("エラー", "指定された弓が存在しません。マイページに戻ります。", onConfirmed);
          return true;

        case 3:
          Container.Get<ModalService>().OpenAlert("エラー", "景品アイテムがありません。マイページに戻ります。", onConfirmed);
          return true;

        case 4:
          Container.Get<ModalService>().OpenAlert("エラー", "消費するアイテム(ビー玉)が足りません。 マイページに戻ります。", onConfirmed);
          return true;
        }
      }
      return false;
    }
  }
}
