/*
 * Shows a card's image on the 3D stage, facing the player's stage camera. InitializeResouce must
 * run first: it stores the card data and player, loads the front texture and hides both faces. For
 * an ally card, InitializeAllyEditFormation subscribes to the formation manager's register and
 * unregister events, and only events with this card's seqId take effect. The first registration
 * fades the image in while flying it from the UI card's screen position and shrinking it from
 * double size, and unregistration fades it out. Enemy cards instead get a fixed backward look
 * direction.
 */
using UnityEngine;

public class DominionBattleStageCard : MonoBehaviour
{
	[SerializeField] private GameObject _imageLayer;
	[SerializeField] private UITexture _texture_Front;
	[SerializeField] private UITexture _texture_Back;
	private ReversibleBillboard _reversibleBillboard;
	private DominionBattlePlayer _player;
	/// <summary>
	/// Set by a matching register event and cleared by an unregister, so the fly-in runs only for a
	/// card that is not already registered.
	/// </summary>
	private bool _registed;

	public TDCardData cardData { get; private set; }

	private void Awake()
	{
		_reversibleBillboard = _imageLayer.GetComponent<ReversibleBillboard>();
	}

	public void InitializeResouce(DominionBattlePlayer player, TDCardData cardData)
	{
		this.cardData = cardData;
		_player = player;

		// Loads the medium-size texture for this card id.
		_texture_Front.mainTexture = player.resource.loader.GetAsset<Texture2D>(TDAssetName.GetCardTexture(cardData.cardId, Card.CardSize.M));
		_texture_Front.enabled = false;
		_texture_Back.enabled = false;

		_imageLayer.GetComponent<ReversibleBillboard>().viewCamera = _player.stageCamera;
		_imageLayer.GetComponent<LookAtCamera>().target = _player.stageCamera;
	}

	public void InitializeAllyEditFormation()
	{
		_imageLayer.GetComponent<ReversibleBillboard>().viewCamera = _player.stageCamera;

		_player.formation.onRegistedFormationEvent += OnRegistedAllyFormation;
		_player.formation.onUnregistedFormationEvent += OnUnregistedAllyFormation;
	}

	public void InitializeEnemyEditFormation()
	{
		_reversibleBillboard.viewCamera = _player.stageCamera;

		// Element 2 of the placement array is read as the enemy grid cell index.
		int[] placement = DominionBattleResource.GetPlacement(cardData.seqId, _player.resource.enemyFormationSepMap);
		int row = _player.enemyGrid.GetCellIndexY(placement[2]);

		_imageLayer.GetComponent<LookAtCamera>().direction = Vector3.back;// 적은 항상 뒤를 봄
	}

	/// <summary>
	/// Enables both faces and fades the image layer from 0 to 1 with ease-in; the duration is
	/// multiplied by the alpha span, which is 1 here, so it equals the argument.
	/// </summary>
	public void FadeIn(float duration)
	{
		_texture_Front.enabled = true;
		_texture_Back.enabled = true;

		TweenAlphaChildren twAlphaChd = _imageLayer.GetComponent<TweenAlphaChildren>();
		twAlphaChd.from = 0f;
		twAlphaChd.to = 1f;
		twAlphaChd.delay = 0f;
		twAlphaChd.duration = duration * (twAlphaChd.to - twAlphaChd.from);
		twAlphaChd.method = UITweener.Method.EaseIn;
		twAlphaChd.Reset();
		twAlphaChd.Play(true);
	}

	/// <summary>
	/// Fades the image layer from 1 to 0 with ease-out; the faces stay enabled.
	/// </summary>
	public void FadeOut(float duration)
	{
		TweenAlphaChildren twAlphaChd = _imageLayer.GetComponent<TweenAlphaChildren>();
		twAlphaChd.from = 1f;
		twAlphaChd.to = 0f;
		twAlphaChd.delay = 0f;
		twAlphaChd.duration = duration * (twAlphaChd.from - twAlphaChd.to);
		twAlphaChd.method = UITweener.Method.EaseOut;
		twAlphaChd.Reset();
		twAlphaChd.Play(true);
	}

	/// <summary>
	/// Turns off camera tracking so it does not override the new rotation, then tweens the layer
	/// 180 degrees about x and y from its current local rotation.
	/// </summary>
	public void ReverseImage(float duration)
	{
		_imageLayer.GetComponent<LookAtCamera>().enabled = false;
		Vector3 euler = _imageLayer.transform.localRotation.eulerAngles;
		euler.x -= 180f;
		euler.y -= 180f;
		TweenRotation.Begin(_imageLayer.gameObject, duration, Quaternion.Euler(euler));
	}

	private void OnRegistedAllyFormation(TDCardData cardData)
	{
		// Every stage card receives every registration, and only the card with the same seqId
		// reacts.
		if (this.cardData.seqId != cardData.seqId)
			return;

		DominionBattleUnit unit = DominionBattleResource.GetUnit(cardData.seqId, _player.resource.allyUnits);

		int row = _player.allyGrid.GetCellIndexY(_player.formation.GetRegistedIndex(cardData.seqId));

		_imageLayer.SetActiveRecursively(true);
		_reversibleBillboard.ReloadReversible(true);
		transform.localScale = Vector3.one;
		if (!_registed)
		{
			_registed = true;

			_texture_Front.enabled = true;
			_texture_Back.enabled = true;
			TweenAlphaChildren twAlp = _imageLayer.GetComponent<TweenAlphaChildren>();
			FadeIn(0.2f);

			DominionBattleUICard uiCard = DominionBattleResource.GetUICard(cardData.seqId, _player.resource.allyUICards);
			TweenPosition twPos = _imageLayer.GetComponent<TweenPosition>();
			// The UI card is projected to the screen with the main camera and then back into the
			// stage with the stage camera, using the vertical distance between the image and the
			// stage camera as the depth.
			Vector3 uiScrTouchPos = Camera.mainCamera.WorldToScreenPoint(uiCard.transform.position);
			Vector3 stgPos = _player.stageCamera.ScreenToWorldPoint(new Vector3(uiScrTouchPos.x, uiScrTouchPos.y, Mathf.Abs(_imageLayer.transform.position.y - _player.stageCamera.transform.position.y)));

			twPos.from = _imageLayer.transform.InverseTransformPoint(stgPos);
			// The start offset is flattened to y 0, so the image slides in on its own plane and
			// ends at its resting local position.
			twPos.from.y = 0f;
			twPos.to = Vector3.zero;
			twPos.delay = 0f;
			twPos.duration = 0.5f;
			twPos.method = UITweener.Method.EaseIn;
			twPos.Reset();
			twPos.Play(true);

			TweenScale twScale = _imageLayer.GetComponent<TweenScale>();
			// Starts at double size and settles to normal size over the same 0.5 seconds as the
			// move.
			twScale.from = new Vector3(2f, 2f, 1f);
			twScale.to = Vector3.one;
			twScale.delay = 0f;
			twScale.duration = 0.5f;
			twScale.method = UITweener.Method.EaseIn;
			twScale.Reset();
			twScale.Play(true);
		}
	}

	private void OnUnregistedAllyFormation(TDCardData cardData)
	{
		if (this.cardData.seqId != cardData.seqId)
			return;

		// Only a registered card fades out, so an unregister that repeats does nothing.
		if (_registed)
		{
			_registed = false;

			// Both faces are disabled right away, before the alpha tween runs.
			_texture_Front.enabled = false;
			_texture_Back.enabled = false;
			TweenAlphaChildren twAlpChd = _imageLayer.GetComponent<TweenAlphaChildren>();
			twAlpChd.from = twAlpChd.alpha;
			twAlpChd.to = 0f;
			// Half a second per full unit of alpha: from 0.6 the fade takes 0.3 seconds.
			twAlpChd.duration = 0.5f * (twAlpChd.from - twAlpChd.to);
			twAlpChd.Reset();
			twAlpChd.Play(true);
		}
	}
}
