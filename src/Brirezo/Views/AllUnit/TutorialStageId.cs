namespace Brirezo.Views.AllUnit
{
	/// <summary>
	/// ユニット画面のチュートリアル段階（UserStatus.tutorialStage と比べる）。AllUnitEquipBoxList もこの段階でスクロールを止める。
	/// </summary>
	public static class TutorialStageId
	{
		public const int Unit = 2000;
	}
}
