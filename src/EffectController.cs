/*
 * Plays the quest screen's visual effects. A full-screen color panel handles fades, damage flashes
 * and dimming, the camera is shaken, and animated banners show monster rush, win, game start and
 * game over. CoPlayEffect maps an EffectCode to one of the coroutines. SyncPlayEffect returns the
 * started coroutine so a caller can yield on it until the effect ends; UnsyncPlayEffect starts it
 * and returns nothing. The panel and the camera rotation are shared by several effects, so
 * overlapping effects write to the same color, alpha and angles. Mana-shortage icons, rebirth-card
 * effects and drop items are spawned as copies of serialized templates and configured before they
 * are shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EffectController : MonoBehaviour
{
	/// <summary>
	/// Reused by fade-in, damage, win and game-over effects, and each of them sets its own color
	/// and alpha before showing it.
	/// </summary>
	[SerializeField]
	private UISprite _colorPanel;

	//0 New Monster Rush Button
	[SerializeField]
	private GameObject _monsterRush;

	/// <summary>
	/// Template cloned for each mana-shortage icon; only its rotation and local scale are copied
	/// onto the clone.
	/// </summary>
	[SerializeField]
	private GameObject _manaShortage;

	/// <summary>
	/// Template cloned once for each positive vm, ep, lp or fp amount in PlayDropItemEffect.
	/// </summary>
	[SerializeField]
	private GameObject _dropSol;

	/// <summary>
	/// Template cloned once when a drop has an item, card or skill id.
	/// </summary>
	[SerializeField]
	private GameObject _dropItem;

	/// <summary>
	/// Shown for three seconds by CoGameOver and then hidden again.
	/// </summary>
	[SerializeField]
	private GameObject _gameOver;

	//0 Win Bone Animation
	[SerializeField]
	private SmoothMoves.BoneAnimation _win;

	/// <summary>
	/// Template cloned by CreateRebirthCardEffect and parented under the given card container.
	/// </summary>
	[SerializeField]
	private GameObject _deadCard;

	/// <summary>
	/// Its GameObject is active only while the "GameStart" clip plays in CoGameStart.
	/// </summary>
	[SerializeField]
	private Animation _gameStart;

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	/// <summary>効果をプレイして、完成する</summary>
	public Coroutine SyncPlayEffect(EffectCode code)
	{
		// StartCoroutine cannot run on an inactive object, so null is returned instead; a caller
		// yielding that null waits a single frame rather than for the effect.
		if (gameObject.active)
		{
			// Returning the Coroutine lets the caller write yield return on it and resume only
			// after the whole effect finishes.
			return StartCoroutine(CoPlayEffect(code));
		}
		
		return null;
	}

	/// <summary>非同期化していて効果を作りしいないです</summary>
	/// <param name="code"></param>
	public void UnsyncPlayEffect(EffectCode code)
	{
		// needs to be unsyn
		StartCoroutine(CoPlayEffect(code));
	}

	/// <summary>舞台マネージャーが効果をプレイして、効果完了をお待ちしていりすからコルーチンを使います</summary>
	/// <returns>The play effect.</returns>
	/// <param name="code">Code.</param>
	public IEnumerator CoPlayEffect(EffectCode code)
	{
		// Only fade-in, damage and shake pass the camera on; the other cases ignore it.
		Camera camera = TDQuestManager.instance.QuestCamera;

		switch (code)
		{
		case EffectCode.Fadein:
			{
				yield return StartCoroutine(CoFadein(camera, 0.5f));
			}
			break;

		case EffectCode.PlayerDamage:
			{
				yield return StartCoroutine(CoPlayerDamage(camera));
			}
			break;

		case EffectCode.ShakeCamera:
			{
				yield return StartCoroutine(CoShakeCamera(camera, 0.5f));
			}
			break;

		case EffectCode.MonsterRush:
			{
				yield return StartCoroutine(CoMonsterRush(0.2f)); //0.2
			}
			break;

		case EffectCode.Win:
			{
				yield return StartCoroutine(CoWin());
			}
			break;

		case EffectCode.HideWin:
			{
				// Runs at once without yielding; it hides the win animation that CoWin leaves
				// active after it finishes.
				_win.gameObject.SetActiveRecursively(false);
			}
			break;

		case EffectCode.GameStart:
			{
				yield return StartCoroutine(CoGameStart());
			}
			break;

		case EffectCode.GameOver:
			{
				yield return StartCoroutine(CoGameOver());
			}
			break;
		}
	}

	/// <summary>フェードイン（クエストスタートの時）</summary>
	/// <returns>The fadein.</returns>
	private IEnumerator CoFadein(Camera camera, float duration)
	{
		// The color is set before activation so the panel never appears with the color left by a
		// previous effect.
		_colorPanel.color = Color.black;
		_colorPanel.gameObject.SetActiveRecursively(true);

		_colorPanel.alpha = 1.0f; 
		// With duration 0.5, alpha is 1 - 0.25/0.5 = 0.5 once 0.25 s have passed; Clamp01 keeps
		// alpha at 0 when the last frame overshoots the duration.
		float currentTime = 0.0f;
		while (currentTime < duration)
		{
			currentTime += Time.deltaTime;
			float a = 1.0f - Mathf.Clamp01(currentTime / duration);
			_colorPanel.alpha = a;

			yield return 0;
		}
		// Forces exactly 0 and hides the panel, so the end state does not depend on how far the
		// last frame overshot.
		_colorPanel.alpha = 0.0f;
		_colorPanel.gameObject.SetActiveRecursively(false);
	}

	private IEnumerator CoPlayerDamage(Camera camera)
	{
		yield return 0;	// when we directory const SetActiveRecursively(true) 
		//   for _colorPanel, it does not display. 
		//   we need display this ,then we waite a frame. 

		_colorPanel.color = Color.red;
		_colorPanel.gameObject.SetActiveRecursively(true);
		_colorPanel.alpha = 1.0f;
		// Fifteen steps of about 0.01 s each. At i = 0, 5 and 10 the panel's active state flips:
		// it was just activated, so it is hidden at 0, shown at 5 and hidden at 10, giving a red
		// flash. Yaw and roll use the integer overload of Random.Range, so they are whole degrees
		// from -3 to 2 while pitch stays 70.
		for (int i = 0; i < 15; i++)
		{
			if (i % 5 == 0)
			{
				_colorPanel.gameObject.SetActiveRecursively(!_colorPanel.gameObject.active);
			}

			// why not made by transform.localPosition?
			camera.transform.localEulerAngles = new Vector3(
				70f, 
				UnityEngine.Random.Range(-3, 3),
				UnityEngine.Random.Range(-3, 3)
			);
			// WaitForSeconds resumes no sooner than the next frame, so the real length of the
			// shake depends on frame rate.
			yield return new WaitForSeconds(0.01f);
		}

		// return eular angle to begin status.

		camera.transform.localEulerAngles = new Vector3(
			70f, 
			0f,
			0f
		);
		
		// Hides the panel whatever state the toggling left it in.
		_colorPanel.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Jitters yaw and roll by a float in [-0.5, 0.5] degrees with pitch held at 70. It then
	/// restores 70, 0, 0, the same rest angle CoPlayerDamage returns to.
	/// </summary>
	private IEnumerator CoShakeCamera(Camera camera, float duration)
	{
		float currentTime = 0.0f;

		while (currentTime < duration)
		{
			currentTime += Time.deltaTime;
			// why not made by transform.localPosition?
			camera.transform.localEulerAngles = new Vector3(
				70f,
 				UnityEngine.Random.Range(-0.5f, 0.5f),
				UnityEngine.Random.Range(-0.5f, 0.5f)
			);
			yield return new WaitForSeconds(0.01f);
		}
		// return eular angle to begin status.
		camera.transform.localEulerAngles = new Vector3(
			70f, 
			0f,
			0f
		);
	}

	/// <summary>モンスターラッシュボタンを表示する処理</summary>
	/// <returns>The monster rush.</returns>
	/// <param name="duration">Duration.</param>
	private IEnumerator CoMonsterRush(float duration)
	{
		// Activating the banner lets its SpringPosition children start moving toward their
		// targets.
		_monsterRush.SetActiveRecursively(true);

		SpringPosition[] springs = _monsterRush.GetComponentsInChildren<SpringPosition>();
		// Waits until every SpringPosition child sits on its target. Unity's Vector3 != is an
		// approximate comparison, so the loop ends once the springs settle within that tolerance;
		// with no springs it ends on the first pass.
		while (true)
		{
			bool complete = true;
			foreach (SpringPosition pos in springs)
			{
				if (pos.transform.localPosition != pos.target)
				{
					complete = false;
				}
			}

			if (complete)
			{
				break;
			}

			yield return 0;
		}

		// Group-0 color tweens start, group 1 follows 0.5 s later, and the root's scale and
		// rotation tweens start 0.5 s after that. The banner is hidden 0.7 s later, about 1.7 s
		// after the springs settle.
		TweenColor[] colors = _monsterRush.GetComponentsInChildren<TweenColor>();
		foreach (TweenColor color in colors)
		{
			if (color.tweenGroup == 0)
			{
				color.enabled = true;
			}
		}
		yield return new WaitForSeconds(0.5f);
		foreach (TweenColor color in colors)
		{
			if (color.tweenGroup == 1)
			{
				color.enabled = true;
			}
		}
		yield return new WaitForSeconds(0.5f);

		// Both components are read from the root object itself and used without a null check, so
		// the root must carry both.
		TweenScale sc = _monsterRush.GetComponent<TweenScale>();
		TweenRotation sr = _monsterRush.GetComponent<TweenRotation>();
		sc.enabled = true;
		sr.enabled = true;

		yield return new WaitForSeconds(0.7f);
		_monsterRush.SetActiveRecursively(false);
	}

	/// <summary>勝つために処理</summary>
	/// <returns>The win.</returns>
	public IEnumerator CoWin()
	{
		// Dims the screen with a half-alpha black panel, then polls the bone animation until it
		// stops. The panel and the win object stay active afterwards.
		_colorPanel.color = Color.black;
		_colorPanel.gameObject.SetActiveRecursively(true);
		_colorPanel.alpha = 0.5f;

		_win.gameObject.SetActiveRecursively(true);
		_win.Play();

		while (true)
		{
			if (!_win.isPlaying)
			{
				break;
			}
			yield return 0;
		}
	}

	/// <summary>ゲームオーバーが起るの処理</summary>
	/// <returns>The game over.</returns>
	public IEnumerator CoGameOver()
	{
		// Same half-alpha dimming as CoWin. Only the banner is hidden after three seconds; the
		// panel stays active.
		_colorPanel.color = Color.black;
		_colorPanel.gameObject.SetActiveRecursively(true);
		_colorPanel.alpha = 0.5f;

		_gameOver.SetActiveRecursively(true);

		yield return new WaitForSeconds(3.0f);

		_gameOver.SetActiveRecursively(false);
	}

	public IEnumerator CoGameStart()
	{
		_gameStart.gameObject.SetActiveRecursively(true);

		// Plays the clip forward. The loop below polls the Animation component's isPlaying, so a
		// clip that does not start ends the wait at once.
		ActiveAnimation an = TDGameObjectUtility.PlayAnimation(
			_gameStart,
			"GameStart",
			true,
			AnimationOrTween.Direction.Forward,
			AnimationOrTween.DisableCondition.DoNotDisable
		);

		while (_gameStart.isPlaying)
		{
			yield return 0;
		}

		_gameStart.gameObject.SetActiveRecursively(false);
	}

	public void ShowManaShortageIcon(Vector3 worldPosition)
	{
		// Projects the quest camera's world point to screen space and back out through the UI
		// camera, so the icon lines up with the 3D object on the UI layer.
		Vector3 screenPosition = TDQuestManager.instance.QuestCamera.WorldToScreenPoint(worldPosition);
		Vector3 localPosition = TDApplication.instance.uiCamera.ScreenToWorldPoint(screenPosition);
		MakeManaShotageIcon(localPosition);
	}

	public void ShowManaShortageIcon(Vector2 screenPosition)
	{
		// The Vector2 converts with z = 0 before going to the UI camera.
		MakeManaShotageIcon(TDApplication.instance.uiCamera.ScreenToWorldPoint(screenPosition));
	}

	private void MakeManaShotageIcon(Vector3 position)
	{
		GameObject managShotageIcon = (GameObject)Instantiate(_manaShortage, position, _manaShortage.transform.rotation);
		// Assigning the parent keeps the clone's world scale, so the template's local scale is
		// copied back right after.
		managShotageIcon.transform.parent = gameObject.transform.parent;
		managShotageIcon.transform.localScale = _manaShortage.transform.localScale;

		DisappearIcon d = managShotageIcon.GetComponent<DisappearIcon>();
		// The component is used without a null check, so the template must carry DisappearIcon.
		d.isCount = true;
	}

	public void CreateRebirthCardEffect(CardContainer container, Vector3 worldPosition, S201_UnitData unitData, Card card = null)
	{
		Vector3 screenPosition = TDQuestManager.instance.QuestCamera.WorldToScreenPoint(worldPosition);
		// Same world-to-UI projection as ShowManaShortageIcon.
		Vector3 localPosition = TDApplication.instance.uiCamera.ScreenToWorldPoint(screenPosition);

		GameObject cardEffect =
			(GameObject)Instantiate(_deadCard, localPosition, _deadCard.transform.rotation);
		cardEffect.transform.parent = container.gameObject.transform;
		cardEffect.transform.localScale = _deadCard.transform.localScale;

		Vector3 tmp = cardEffect.transform.position;
		// The clone's world z is reset to the template's after reparenting, so its depth matches
		// the template whatever container it sits under.
		tmp.z = _deadCard.transform.position.z;
		cardEffect.transform.position = tmp;

		S201_DeadCardBehaviour d = cardEffect.GetComponent<S201_DeadCardBehaviour>();
		if (d != null)
		{
			d.data = unitData;
			d.cardContainer = container;
			// Unity's implicit bool conversion is false for both null and destroyed cards. A given
			// card is turned 180° on Y and hidden, and its local position becomes the effect's
			// target; without a card the target is the origin.
			if (card)
			{
				card.gameObject.transform.eulerAngles = new Vector3(0f, 180f, 0f);
				card.gameObject.SetActiveRecursively(false);
				d.card = card;
				d.targetPosition = card.transform.localPosition;
			}
			else
			{
				d.targetPosition = Vector3.zero;
			}
			d.PlayAnimation();

			// Activated only after its data, container and animation are set. Without
			// S201_DeadCardBehaviour the clone is left as it was.
			cardEffect.SetActiveRecursively(true);
		}
	}

	/// <summary>
	/// Each positive vm, ep, lp and fp amount spawns its own _dropSol clone, so vm 10 with ep 5
	/// makes two clones. Each clone is hidden while it is set up, shown after Play, and destroyed
	/// if it lacks S201_DropItemBehaviour.
	/// </summary>
	public void PlayDropItemEffect(S201_DropItemData data, Vector3 position)
	{
		// make a sol item
		if (data.vm > 0)
		{
			// spiritを一人を作る
			GameObject soulItem = (GameObject)Instantiate(_dropSol, position, _dropSol.transform.rotation);
			// 隠された作る
			soulItem.SetActiveRecursively(false);

			S201_DropItemBehaviour d = soulItem.GetComponent<S201_DropItemBehaviour>();
			if (d != null)
			{
				// drop ダータを生成
				S201_DropItemData data2 = new S201_DropItemData();
				// The new data object carries only this one amount, so each clone reports only its
				// own value.
				data2.vm = data.vm;
				d.data = data2;
				d.effectController = this;
				d.isSol = true;

				d.Play("Sol_3");
				soulItem.SetActiveRecursively(true);
			}
			else
			{
				Destroy(soulItem);
			}
		}

		//EP
		if (data.ep > 0)
		{
			// spiritを一人を作る
			GameObject soulItem = (GameObject)Instantiate(_dropSol, position, _dropSol.transform.rotation);
			// 隠された作る
			soulItem.SetActiveRecursively(false);

			S201_DropItemBehaviour d = soulItem.GetComponent<S201_DropItemBehaviour>();
			if (d != null)
			{
				// drop ダータを生成
				S201_DropItemData data2 = new S201_DropItemData();
				data2.ep = data.ep;
				d.data = data2;
				d.effectController = this;
				d.isSol = true;

				d.Play("Ep");
				soulItem.SetActiveRecursively(true);
			}
			else
			{
				Destroy(soulItem);
			}
		}

		//LP
		if (data.lp > 0)
		{
			// spiritを一人を作る
			GameObject soulItem = (GameObject)Instantiate(_dropSol, position, _dropSol.transform.rotation);
			// 隠された作る
			soulItem.SetActiveRecursively(false);

			S201_DropItemBehaviour d = soulItem.GetComponent<S201_DropItemBehaviour>();
			if (d != null)
			{
				// drop ダータを生成
				S201_DropItemData data2 = new S201_DropItemData();
				data2.lp = data.lp;
				d.data = data2;
				d.effectController = this;
				d.isSol = true;

				d.Play("Lp");
				soulItem.SetActiveRecursively(true);
			}
			else
			{
				Destroy(soulItem);
			}
		}

		//FP
		if (data.fp > 0)
		{
			// SOLを作る
			GameObject soulItem = (GameObject)Instantiate(_dropSol, position, _dropSol.transform.rotation);
			// 隠された作る
			soulItem.SetActiveRecursively(false);

			S201_DropItemBehaviour d = soulItem.GetComponent<S201_DropItemBehaviour>();
			if (d != null)
			{
				// drop ダータを生成
				S201_DropItemData data2 = new S201_DropItemData();
				data2.fp = data.fp;
				d.data = data2;
				d.effectController = this;
				d.isSol = true;

				d.Play("Lp");
				soulItem.SetActiveRecursively(true);
			}
			else
			{
				Destroy(soulItem);
			}
		}

		// other items will be switched depending on what the item is
		if (data.itemId > 0 || data.cardId > 0 || data.skillId > 0)
		{
			// Item, card and skill drops share one clone that receives the original data object.
			// The animation is chosen with item first, then skill, then card.
			GameObject eff = (GameObject)Instantiate(_dropItem, position, _dropItem.transform.rotation);
			eff.SetActiveRecursively(false);

			S201_DropItemBehaviour d = eff.GetComponent<S201_DropItemBehaviour>();
			if (d != null)
			{
				d.data = data;
				d.effectController = this;
				d.isSol = false;

				if (data.itemId > 0)
				{
					d.Play("Skill");
				}
				else if (data.skillId > 0)
				{
					d.Play("Skill");
				}
				else if (data.cardId > 0)
				{
					d.Play("Card_Normal");
				}
				else
				{
					Debug.Log("Error Drop Item");
					Destroy(eff);
					return;
				}

				eff.SetActiveRecursively(true);
			}
			else
			{
				Destroy(eff);
			}
		}
	}
}
