/*
 * Runs the class change screen, where the player picks a base card and then a material card from
 * the shared card selector before requesting the change from the server. The _tapedBase flag
 * records which of the two the selector is choosing, and IsShowCard, IsSelectedCard,
 * IsCanSelectCard and OnSelectCard all branch on it. Update re-enables the buttons each frame from
 * the current picks. OnClasschange sends both seqIds, and OnReceiveClassChange stores the reply,
 * looks up the resulting card and starts the evolve animation. S104_CardClassChangeResult then
 * reads baseCardData and resultCardData, and OnCloseResult clears everything for the next round.
 */
using UnityEngine;
using System.Collections;

public class S104_CardClassChange : CardSelectorSettings {
	protected override string SettingKey { get { return "CardClassChange_"; } }
		public TDCardData baseCardData {
			get {
				return _baseCardData;
			}
		}

		public TDCardData materialCardData {
			get {
				return _materialCardData;
			}
		}

		public TDCardData resultCardData {
			get {
				return _resultCardData;
			}
		}

		System.Collections.IEnumerator OnStartScene ()
		{
				// The tutorial dialogue plays only when SetOpenSceneFlag returns true, with input
				// blocked until it ends; the flag is saved to PlayerPrefs first.
				if (TDPlayerPrefKey.SetOpenSceneFlag (TDSceneId.S104_Card_Class)) {
						PlayerPrefs.Save ();
						TDSceneManager.instance.BlockControl (true);
						TDSceneManager.instance.blockLock = true;
						TDSceneManager.instance.naviMessage.ClearMessae ();

						yield return TDSceneManager.instance.naviMessage.Move (NaviCharacter.Position.Center, NaviCharacter.Position.TopOut);
						yield return TDSceneManager.instance.naviMessage.TalkMessage (11001);
						yield return TDSceneManager.instance.naviMessage.TalkMessage (10906);
						yield return TDSceneManager.instance.naviMessage.TalkMessage (11003);

						yield return TDSceneManager.instance.naviMessage.Move (NaviCharacter.Position.TopOut, NaviCharacter.Position.None);
						TDSceneManager.instance.naviMessage.ClearMessae ();

						TDSceneManager.instance.blockLock = false;
						TDSceneManager.instance.BlockControl (false);
				}

				// Every pick is reset on entry, so nothing from an earlier visit carries over.
				_tapedBase = false;
				_materialCardData = null;
				_baseCardData = null;
				_resultCardData = null;
			
				NaviCharacter.main.HideCharacter (NaviCharacter.Position.None, true);
				TDSceneManager sc = TDSceneManager.instance;
				sc.HideHeader ();
				sc.HideFooter ();

				// Both base buttons share one state; when no owned card qualifies, an alert opens,
				// and its OnCloseAlert callback returns to the card scene.
				_subBaseButton.isEnabled = _mainBaseButton.isEnabled = IsBaseButtonEnable ();
			if (!_mainBaseButton.isEnabled) TDSceneManager.instance.ShowAlertDialog (DialogStyle.AlertDialog, "OnCloseAlert", gameObject, "沒有可進化的卡片", "錯誤");
				TDUserData userData = TDDataManager.instance.userData;

				if (userData != null) {
						vmLabel.text = string.Format ("{0}", userData.vm);
						cardLabel.text = string.Format ("{0}/{1}", userData.cardData.Count, userData.storageCnt);
				}
		}

		void OnRemoveScene ()
		{
				_baseCardData = null;
				_baseCard.UnloadTexture ();
				_materialCard.UnloadTexture ();
		}

		void Update ()
		{
				// Material can only be chosen after a base. Each background turns clear once the
				// card art has loaded; until then it follows the button's enabled or disabled
				// color.
				_subMaterialButton.isEnabled = _mainMaterialButton.isEnabled = !(_baseCardData == null);
				_classchangeButton.isEnabled = IsCanClasschange ();

				_baseBackground.color = (_baseCard.isLoadComplete) ? Color.clear : (_mainBaseButton.isEnabled) ? Color.white : _mainBaseButton.disabledColor;
				_materialBackground.color = (_materialCard.isLoadComplete) ? Color.clear : (_mainMaterialButton.isEnabled) ? Color.white : _mainMaterialButton.disabledColor;
		}
	
		/// <summary>
		/// Filters the selector list, and cards below rarity 2 never appear. In base mode a card
		/// needs an evolutionId above 0. In material mode with a base chosen, a cardType 0 card
		/// must share the base's cardId, and a cardType 2 card with rarity at least the base's is
		/// shown at once.
		/// </summary>
		public override bool IsShowCard (TDCardData cardData)
		{
				if (cardData.rarity < 2)
						return false;

				if (_tapedBase && cardData.evolutionId <= 0)
						return false;
				
				if (!_tapedBase && _baseCardData != null) {
						if (cardData.cardType == 0) {
								if (_baseCardData.cardId != cardData.cardId)
										return false;

								if (cardData.evolutionId <= 0)
										return false;
						}else if (cardData.cardType == 2 && cardData.rarity >= _baseCardData.rarity) {
								return true;
						}
				}
			
				TDUserData userData = TDDataManager.instance.userData;
				System.Collections.Generic.List<TDCardData> cards = userData.cardData;
			
				// A cardType 0 card then needs a partner among the owned cards: another copy with
				// its cardId, or a cardType 2 card of at least its rarity. Other card types that
				// reach this loop are hidden, so in base mode a cardType 2 card always returns
				// false.
				foreach (TDCardData card in cards) {
						if (cardData.cardType == 0) {
								if (card.cardId == cardData.cardId && card.seqId != cardData.seqId)
										return true;
				
								else if (card.cardType == 2 && card.rarity >= cardData.rarity) {
										return true;
								}
						}
				}
		
				return false;
		}
	
		/// <summary>
		/// Highlights the chosen base while the selector is picking material.
		/// </summary>
		public override bool IsSelectedCard (TDCardData cardData)
		{
				if (!_tapedBase && _baseCardData != null)
						return _baseCardData.seqId == cardData.seqId;
				return false;
		}
	
		/// <summary>
		/// In material mode the base itself is excluded, a cardType 2 card needs rarity at least
		/// the base's, and any other card needs the base's cardId; in base mode every card is
		/// selectable.
		/// </summary>
		public override bool IsCanSelectCard (TDCardData cardData)
		{
				if (!_tapedBase && _baseCardData != null) {
						if (_baseCardData.seqId == cardData.seqId)
								return false;

						if (cardData.cardType == 2) {
								if (_baseCardData.rarity <= cardData.rarity)
										return true;
								return false;
						} else {
								if (_baseCardData.cardId != cardData.cardId)
										return false;
						}
				}
				return true;
		}
	
		public override bool OnSelectCard (TDCardData cardData)
		{
				if (cardData == null)
						return true;
			
				// A new base drops the current material when its cardId differs or it is the same
				// owned card; this also clears a cardType 2 material whose cardId differs.
				if (_tapedBase) {
						_baseCard.LoadTexture (cardData.cardId, _cardSize, Card.CardSize.L, false);
						_baseCardData = cardData;
					
						if (_materialCardData != null) {
								if (cardData.cardId != _materialCardData.cardId || cardData.seqId == _materialCardData.seqId) {
										_materialBackground.alpha = 1;
										_materialCardData = null;
										_materialCard.UnloadTexture ();
								}
						}
				} else {
						_materialCard.LoadTexture (cardData.cardId, _cardSize, Card.CardSize.L, false);
						_materialCardData = cardData;
				}
		
				return true;
		}
	
		[SerializeField]
		private Vector3 _cardSize;

		/// <summary>
		/// Both tap handlers set _tapedBase before reloading, because the selector's filter
		/// callbacks read that flag.
		/// </summary>
		public void OnTapBase ()
		{
				_tapedBase = true;
			
				CardSelector cardSelector = this.cardSelector.GetComponent<CardSelector> ();

				if (cardSelector != null)
						cardSelector.Reload ();
				ShowCardSelector (null);
		}

		public void OnTapMaterial ()
		{
				_tapedBase = false;
			
				CardSelector cardSelector = this.cardSelector.GetComponent<CardSelector> ();

				if (cardSelector != null)
						cardSelector.Reload ();
				ShowCardSelector (null);
		}
	
		/// <summary>
		/// Resets the screen after the result panel closes: picks and textures are cleared, labels
		/// refreshed, the result details emptied and hidden, and the main window animation
		/// reversed.
		/// </summary>
		void OnCloseResult ()
		{
				_materialCardData = null;
				_baseCardData = null;
				_resultCardData = null;
				_baseCard.UnloadTexture ();
				_materialCard.UnloadTexture ();
			
				TDUserData userData = TDDataManager.instance.userData;
			
				if (userData != null) {
						vmLabel.text = string.Format ("{0}", userData.vm);
						cardLabel.text = string.Format ("{0}/{1}", userData.cardData.Count, userData.storageCnt);
				}

				S104_CardClassChangeResult result = GetComponentInChildren<S104_CardClassChangeResult>();

				if (result != null) {
						result.beforeDetail.cardData = null;
						result.afterDetail.cardData = null;
						result.gameObject.SetActiveRecursively (false);
				}

				if (cardMainWindow != null) {
						PlayCardSelectorAnimation (cardMainWindow, true, AnimationOrTween.Direction.Reverse);
				}

				_subBaseButton.isEnabled = _mainBaseButton.isEnabled = IsBaseButtonEnable ();
			if (!_mainBaseButton.isEnabled) TDSceneManager.instance.ShowAlertDialog (DialogStyle.AlertDialog, "OnCloseAlert", gameObject, "沒有可進化的卡片", "錯誤");
		}
		
		void OnCloseAlert() {
			TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card, null);
		}
	
		/// <summary>
		/// True when some owned card of rarity 2 or more could serve as a base, meaning one with an
		/// evolutionId above 0 and a second copy of its cardId. A cardType 2 card also counts on
		/// its own, since the Find predicate is then true for every entry.
		/// </summary>
		public bool IsBaseButtonEnable ()
		{
				TDUserData userData = TDDataManager.instance.userData;
				System.Collections.Generic.List<TDCardData> cards = userData.cardData;
				TDCardData card = null;
			
				foreach (TDCardData c in cards) {
						if (c.evolutionId <= 0 && c.cardType != 2)
								continue;

						if (c.rarity < 2)
								continue;
			
						card = cards.Find (a => (a.cardId == c.cardId && a.seqId != c.seqId) || c.cardType == 2);

						if (card != null)
								break;
				}
				return card != null;
		}
	
		/// <summary>
		/// Base and material must both be set and be different owned cards, they must share a
		/// cardId unless the material is cardType 2, and the material must not be in the deck;
		/// Update uses this result to enable the button.
		/// </summary>
		private bool IsCanClasschange ()
		{
				if (_baseCardData == null)
						return false;
			
				if (_materialCardData == null)
						return false;
			
				if (_baseCardData.seqId == _materialCardData.seqId)
						return false;

				if (_baseCardData.cardId != _materialCardData.cardId && _materialCardData.cardType != 2)
						return false;
			
				if (_materialCardData.isInDeck ())
						return false;
			
				return true;
		}
	
		/// <summary>
		/// Relies on both picks being set, which the button state from IsCanClasschange ensures;
		/// the handler is named by string.
		/// </summary>
		public void OnClasschange ()
		{
				TDProtocolManager.AddProtocolListener (ProtocolId.EvolutionCard, gameObject, "OnReceiveClassChange");
				ProtocolService.EvolutionCard ps = new ProtocolService.EvolutionCard ();
				ps.request.baseId = _baseCardData.seqId;
				ps.request.matId = _materialCardData.seqId;
				TDProtocolManager.Request (ps, IndicatorPosition.Center);
		}
	
		public void OnReceiveClassChange (CommonProtocolEvent prt_event)
		{
				TDProtocolManager.RemoveProtocolListener (gameObject);
				ProtocolService.EvolutionCard evolutionCard = prt_event.protocolService as ProtocolService.EvolutionCard;
				TDDataManager.instance.userData.SetRevolutionCardResponse (evolutionCard);
				ProtocolStruct.CardInfo cardInfo = evolutionCard.response.card;
				// The result is looked up in the updated card list by the seqId in the reply, and
				// it stays null if no card matches.
				_resultCardData = TDDataManager.instance.userData.cardData.Find (o => o.seqId == cardInfo.seqId);
			evolve.PlayEvolve ();
		}
	
		public UILabel vmLabel;
		public UILabel cardLabel;

		private TDCardData _baseCardData;
		private TDCardData _materialCardData;
		private TDCardData _resultCardData;

		[SerializeField]
		private UIButton _mainBaseButton;
		[SerializeField]
		private UIButton _subBaseButton;
		[SerializeField]
		private UIButton _mainMaterialButton;
		[SerializeField]
		private UIButton _subMaterialButton;
		[SerializeField]
		private UISprite _baseBackground;
		[SerializeField]
		private UISprite _materialBackground;
		[SerializeField]
		private UIButton _classchangeButton;
		[SerializeField]
		private Card _baseCard;
		[SerializeField]
		private Card _materialCard;

		public S104_animation_Evolve evolve;

		/// <summary>
		/// True while the selector chooses the base card, false while it chooses the material.
		/// </summary>
		private bool _tapedBase;
}
