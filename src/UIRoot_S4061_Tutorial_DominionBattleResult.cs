using UnityEngine;
using System.Collections;

/// <summary>
/// The tutorial dominion battle's result (S4061, which Tutorial_DominionBattle_Player opens). The
/// result itself is shown by UIRoot_S202_DominionBattleResult on the same scene; its back button
/// steps the tutorial on to T09_DominionBattleResult, whose guidance the tutorial's my page and
/// dominion menu (UIRoot_S4050_DominionMenu) go on with.
/// </summary>
public class UIRoot_S4061_Tutorial_DominionBattleResult : MonoBehaviour
{
	private bool _isTapped = false;

	private IEnumerator OnTapBack()
	{
		// A second tap while the step is being sent does nothing.
		if (_isTapped) {
			yield break;
		}
		_isTapped = true;

		yield return TDTutorialUtility.StepTutorial(this, TDTutorialStep.T09_DominionBattleResult);

		TDSceneManager.instance.ChangeScene(TDSceneId.S4011_Tutorial_Mypage);
	}
}
