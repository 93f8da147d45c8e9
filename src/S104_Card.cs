/*
 * Controls the card screen. It slides the main and right panels in, and on start hides the header,
 * footer and NaviCharacter. It fills the cost, VM, card count and Ruru labels from user data. On
 * return it restores the header and footer and changes to the S102_MyPage scene.
 */
using UnityEngine;
using System.Collections;

public class S104_Card : MonoBehaviour {
	public	UIPanel			mainPanel;
	public	UIPanel			rightPanel;
	
	public	UILabel			costLabel;
	public	UILabel			vmLabel;
	public	UILabel			cardCountLabel;

	public	UILabel			RuruCountLabel;
	
	
	private void OnAwakeScene() {
		TweenPosition tweenPosition = mainPanel.GetComponent<TweenPosition>();
		tweenPosition.Reset();
		tweenPosition.gameObject.SetActiveRecursively(true);
		tweenPosition.duration = 0.5f;
		tweenPosition.Play(true);
		
		tweenPosition = rightPanel.GetComponent<TweenPosition>();
		tweenPosition.Reset();
		tweenPosition.gameObject.SetActiveRecursively(true);
		tweenPosition.duration = 0.5f;
		tweenPosition.Play(true);
	}
	
	private IEnumerator OnStartScene() {
		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.HideFooter();
		// Scene changes stay locked until the custom background has finished hiding.
		TDSceneManager.instance.LockSceneChange();
		yield return TDSceneManager.instance.HideCustomBackground(true);
		TDSceneManager.instance.UnlockSceneChange(false);
		TDSceneManager.instance.ShowBackground();
		if (null != NaviCharacter.main) {
			NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
			NaviCharacter.main.HideBalloon(true);
		}
		TDUserData user = TDDataManager.instance.userData;
		// Deck cost is the sum of each deck card's cost plus the leader's: three cards of 5 and a
		// leader of 4 give 19, shown as "19/30" when user.deckCost is 30.
		int currentCost = 0;
		foreach (TDCardData card in user.deckData) {
			currentCost += card.deckCost;
		}
		if (null != user.leaderCard) {
			currentCost += user.leaderCard.deckCost;
		}
		costLabel.text = string.Format("{0}/{1}", currentCost, user.deckCost);
		vmLabel.text = string.Format("{0}", user.vm);
		// Shows held cards against storage capacity.
		cardCountLabel.text = string.Format("{0}/{1}", user.cardData.Count, user.storageCnt);
		RuruCountLabel.text = string.Format("{0}",user.ruru);
	}

	
	private void OnRemoveScene() {
	}
	
	private void OnTapReturn() {
		TDSceneManager.instance.ShowFooter();
		TDSceneManager.instance.ShowHeader();
		TDSceneManager.instance.ChangeScene(TDSceneId.S102_MyPage, null);
	}
	
}
