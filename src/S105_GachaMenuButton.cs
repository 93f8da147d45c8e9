/*
 * Shows one gacha entry as a card in the scrolling menu. Assigning info resets the button and
 * starts asynchronous loads of its background and POP images, using innerGachaId for step-up
 * entries and gachaId for the others. The background callback sizes the texture and collider, lays
 * out the buttons, values group and parameter panel relative to that size, starts the sample-card
 * slideshow and reports to onLoadTexture. The slideshow rotates the entry's sampleCardIDs, loads
 * one card at a time and moves on when the animation receiver calls OnEnd_CardAnimation.
 * _isDestroyed keeps late load callbacks away from a destroyed object.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIPanel))]
public class S105_GachaMenuButton : MonoBehaviour 
{
	//---------------------------------------------------------------------------------------
	// const, static
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// ボタンの大きさ
	/// </summary>
	[SerializeField]
	private Vector3 _gachaTextureScale = new Vector3(195.2f, 244.0f, 1.0f);

	//---------------------------------------------------------------------------------------
	// member
	//---------------------------------------------------------------------------------------
	[HideInInspector]
	public S105_GachaConfirm	target;

	[HideInInspector]
	public S105_GachaPresentDetail	targetDetail;
	
	[SerializeField]
	private UITexture			_backImageTexture;
	[SerializeField]
	private UITexture			_popTexture;

	[SerializeField]
	private GameObject			_valuesGroup;
	
	[SerializeField]
	private UILabel				_onceValue;
	[SerializeField]
	private UISprite			_onceIcon;
	
	[SerializeField]
	private UISprite			_multiBackground;
	[SerializeField]
	private UILabel				_multiCount;
	[SerializeField]
	private UILabel				_multiValue;
	[SerializeField]
	private UISprite			_multiIcon;
	
	[SerializeField]
	private UIButton			_normalExecButton;
	[SerializeField]
	private UIButton			_normalDetailButton;
	
	[SerializeField]
	private Animation    		_cardSlideAnime;
	/// <summary>
	/// Keeps each successfully loaded sample card texture until the button is destroyed.
	/// </summary>
	private System.Collections.Generic.List<Texture>	_popCardTextureList = new System.Collections.Generic.List<Texture>();
	
	[SerializeField]
	private UITexture			_cardTexture;
	[SerializeField]
	private UIPanel				_parameterPanel;
	[SerializeField]
	private UILabel				_cardParameter;
	
	[SerializeField]
	private Texture				_dummyTexture;

	[SerializeField]
	private UIButton			_execButton;
	[SerializeField]
	private UIButton			_detailButton;

	[SerializeField]
	private GameObject			_stepupPanel;
	[SerializeField]
	private UISprite			_stepIcon;
	[SerializeField]
	private UILabel				_stepCount;
	[SerializeField]
	private UILabel				_stepCardCount;
	[SerializeField]
	private UILabel				_stepPriceValue;
	
	private bool				_isDestroyed;

	private S105_GachaInfo		_info;

	/// <summary>
	/// Raised once per background load, with a flag telling whether a background texture ended up
	/// set. S105_GachaMenu uses it to remove failed buttons and release input.
	/// </summary>
	public event System.Action<S105_GachaMenuButton, bool> onLoadTexture;
	
	// ガチャ選択ボタンカードパック用
	public UITable gachaCardPackButtonsTable;
	public GameObject gachaCardPackButtonPrefab;
	
	public GameObject gachaCardPackButtonTarget;

	public S105_GachaInfo info
	{
		get { return _info; }
		set
		{
			// After OnDestroy, assignments are ignored so that no new loads start.
			if( _isDestroyed )
				return;
			
			// Re-assigning the same entry does nothing, so its images are not loaded again.
			if( _info != value )
			{
				_info = value;
				StopCardAnimation();
				// The slide stays hidden until a card texture for the new entry has loaded.
				_cardSlideAnime.gameObject.SetActiveRecursively(false);
				_backImageTexture.mainTexture = null;
				_popTexture.mainTexture		  = null;
				
				if( value != null )
				{
					// Every part stays hidden until the load callbacks and Update show the parts
					// that apply.
					DisableGachaUI();
					if(info.type == GachaType.STEPUP){
						// ステップアップ
						AssetBundleLoader.instance.LoadAsset( TDAssetName.GetGachaBGImage( info.innerGachaId ), new AssetBundleLoader.LoadAssetHandler( OnLoad_BGTexture ), null, null, null, true, true );
						AssetBundleLoader.instance.LoadAsset( TDAssetName.GetGachaPOPImage( info.innerGachaId ), new AssetBundleLoader.LoadAssetHandler( OnLoad_POPTexture ), null, null, null, true, true );
					}else{
						AssetBundleLoader.instance.LoadAsset( TDAssetName.GetGachaBGImage( info.gachaId ), new AssetBundleLoader.LoadAssetHandler( OnLoad_BGTexture ), null, null, null, true, true );
						AssetBundleLoader.instance.LoadAsset( TDAssetName.GetGachaPOPImage( info.gachaId ), new AssetBundleLoader.LoadAssetHandler( OnLoad_POPTexture ), null, null, null, true, true );
					}
				}
			}
		}
	}
	
	private void DisableGachaUI(){
		_backImageTexture.gameObject.SetActiveRecursively(false);
		_popTexture.gameObject.SetActiveRecursively(false);
		
		_valuesGroup.gameObject.SetActiveRecursively(false);
		_normalExecButton.gameObject.SetActiveRecursively(false);
		_normalDetailButton.gameObject.SetActiveRecursively(false);
		_execButton.gameObject.SetActiveRecursively(false);
		_detailButton.gameObject.SetActiveRecursively(false);
		
		// ステップアップ
		_stepupPanel.gameObject.SetActiveRecursively(false);
		_stepIcon.gameObject.SetActiveRecursively(false);
		_stepCount.gameObject.SetActiveRecursively(false);
		_stepCardCount.gameObject.SetActiveRecursively(false);
		_stepPriceValue.gameObject.SetActiveRecursively(false);
		
		
	}
	
	private void Awake()
	{
		// Both the exec and the detail button route through OnTrigger, which tells them apart by
		// object name.
		var execAnimation = _execButton.GetComponent<TDButtonPlayAnimation>();
		if( execAnimation != null )
		{
			execAnimation.onTriggerHandler += OnTrigger;
		}
		
		var detailAnimation = _detailButton.GetComponent<TDButtonPlayAnimation>();
		if( detailAnimation != null )
		{
			detailAnimation.onTriggerHandler += OnTrigger;
		}
	}
	
	/// <summary>
	/// Width cap for background images. Wider images are scaled down to this width with their
	/// aspect ratio kept.
	/// </summary>
	private static readonly float DefaultTextureWidth = 630.0f;
	
	private void OnEnable()
	{
		// Re-enabling the button shows the background only if a texture has already loaded.
		_backImageTexture.gameObject.SetActiveRecursively( _backImageTexture.mainTexture != null );
	}
	
	private void OnDisable()
	{
		StopCardAnimation();
	}
	
	private void OnDestroy()
	{
		// The flag is set before anything else, so pending loader callbacks, which check it first,
		// return without touching destroyed components.
		_isDestroyed = true;
		StopCardAnimation();
		_popCardTextureList.Clear();
	}
	
	private void Update()
	{
		if (_info != null && info.type != GachaType.NONE)
		{
			// _onceValue is written for every type, but only the non-step-up branch shows the
			// values group.
			_onceValue.text = "×" + info.price.ToString();
			
			if( info != null && info.type != GachaType.NONE && info.type == GachaType.STEPUP ){
				
				_stepCount.text = "Step "+info.stepCount.ToString();
				// The card count of the step is shown with the suffix "張".
				_stepCardCount.text = info.cardCount.ToString() +"張";
				
				_stepPriceValue.text = "x " + info.price.ToString();
				
				_stepIcon.spriteName 					= BuyTypeExt.GetIconName( info.buyType );
				
				_stepupPanel.gameObject.SetActiveRecursively(true);
				
				_stepIcon.gameObject.SetActiveRecursively(true);
				_stepCount.gameObject.SetActiveRecursively(true);
				_stepCardCount.gameObject.SetActiveRecursively(true);
				_stepPriceValue.gameObject.SetActiveRecursively(true);
			}else{
			
				// Both icons share the buy type's icon name, and both are drawn at 80% of the buy
				// type's icon size.
				_onceIcon.spriteName 					= _multiIcon.spriteName 	= BuyTypeExt.GetIconName( info.buyType );
				
				_onceIcon.transform.localScale			= _multiIcon.transform.localScale 	= BuyTypeExt.GetIconSize( info.buyType ) * 0.8f;
				
				_multiIcon.enabled	= true;
				_multiCount.text 	= "10次";
				// The ten-draw price is the single price times ten; for example, a price of 5
				// shows "×50".
				_multiValue.text 	= "×" + (_info.price * 10).ToString();
				
				// A buy type without an icon name hides both icons but keeps the price labels.
				if( _onceIcon.spriteName == string.Empty || _onceIcon.spriteName == null )
				{
					_onceIcon.gameObject.SetActiveRecursively( false );
					_multiIcon.gameObject.SetActiveRecursively( false );
				}
				
				// With no title and no comment there is nothing to show in detail, so the detail
				// button is hidden.
				if( string.IsNullOrEmpty( info.title  ) && string.IsNullOrEmpty( info.comment ) )
				{
					_detailButton.gameObject.SetActiveRecursively( false );
				}
				
				_valuesGroup.gameObject.SetActiveRecursively( true );
				
			}
		}else{
			// With no entry, or an entry of type NONE, the price group stays hidden.
			_valuesGroup.SetActiveRecursively( false );
		}
	}
	
	private void OnLoad_BGTexture( UnityEngine.Object ab, object data )
	{
		if( _isDestroyed )
			return;
		
		Texture texture = null;
		if (ab != null)
		{
			texture = ab as Texture;
		}
		var clipSize = ((BoxCollider)collider).size;
		var scale = _backImageTexture.transform.localScale;
		
		// A missing asset or one that is not a texture falls back to _dummyTexture, so the layout
		// below still gets a size.
		if (texture == null)
		{
			Debug.LogWarning( "Loaded Content is Not Texture." );
			texture = _dummyTexture;
		}
		else
		{
			Debug.Log( "Load Texture" );
		}
		
		_backImageTexture.gameObject.SetActiveRecursively(true);
		// The collider always gets the same size as the texture scale. For example, a 1260x500
		// image gives coeff 0.5 and a 630x250 button, while a 400x300 image stays 400x300.
		if (texture.width > DefaultTextureWidth)
		{
			float coeff = DefaultTextureWidth / texture.width;
			scale.x = clipSize.x = DefaultTextureWidth;
			scale.y = clipSize.y = texture.height * coeff;
		}
		else
		{
			scale.x = clipSize.x = texture.width;
			scale.y = clipSize.y = texture.height;
		}
		_backImageTexture.transform.localScale = scale;
		_backImageTexture.mainTexture = texture;

		UIPanel nullTexturePanel = _cardSlideAnime.GetComponent<UIPanel>();
		if (nullTexturePanel != null)
		{
			Vector4 v = nullTexturePanel.clipRange;
			// Clips the slide panel to the button's area, shifted back by the panel's own local x.
			v.x = -nullTexturePanel.transform.localPosition.x;
			v.z = scale.x;
			v.w = scale.y;
			nullTexturePanel.clipRange = v;
		}
		
		// Places the exec button 15 units inside the bottom-right corner. For a 630x250 background
		// and a 100x50 button, x = 530*0.5-15 = 250 and y = -200*0.5+15 = -85.
		Vector3 execButtonPos = _execButton.tweenTarget.transform.localPosition;
		Vector3 execButtonSize = _execButton.tweenTarget.transform.localScale;
		
		// プルダウンボタンの位置
		execButtonPos.x = (scale.x - execButtonSize.x) * 0.5f  - 15;
		execButtonPos.y = -(scale.y - execButtonSize.y) * 0.5f + 15;
		_execButton.transform.localPosition = execButtonPos;
		
		// 詳細ボタンの位置
		Vector3 detailButtonPos = _detailButton.tweenTarget.transform.localPosition;
		// The detail button sits 155 units left of the exec button and 0.5 lower, and the
		// parameter panel sits 85 right of and 130 above the exec button.
		detailButtonPos.x = execButtonPos.x - 155;
		detailButtonPos.y = execButtonPos.y - 0.5f;
		_detailButton.transform.localPosition = detailButtonPos;
		
		// 中央のステータスの位置
		Vector3 cardParamPanelPos = _parameterPanel.transform.localPosition;
		cardParamPanelPos.x = execButtonPos.x + 85;
		cardParamPanelPos.y = execButtonPos.y + 130;
		_parameterPanel.transform.localPosition = cardParamPanelPos;
		((BoxCollider)collider).size 				= clipSize;
		_backImageTexture.MarkAsChanged();
		if (_backImageTexture.mainTexture != null)
		{
			// The POP image is placed here as well as in OnLoad_POPTexture because either load may
			// finish first. Whichever callback runs last places it.
			if (_popTexture.mainTexture != null)
			{
				Vector3 popSize 		= _popTexture.transform.localScale;
				Vector3 backSize		= _backImageTexture.transform.localScale;
				Vector3 popPos			= _popTexture.transform.localPosition;
				// Puts the POP image in the top-right corner. For example, a 630x250 background
				// and a 200x100 POP give (215, 75).
				popPos.x				= (backSize.x - popSize.x) * 0.5f;
				popPos.y				= (backSize.y - popSize.y) * 0.5f;
				_popTexture.transform.localPosition = popPos;
				_popTexture.gameObject.SetActiveRecursively(true);
			}

			scale = _backImageTexture.transform.localScale;
			Vector3 valuesGroupPos = _valuesGroup.transform.localPosition;
			// The values group sits 20 units in from the bottom-left corner.
			valuesGroupPos.x = scale.x * -0.5f + 20;
			valuesGroupPos.y = scale.y * -0.5f + 20;
			_valuesGroup.transform.localPosition = valuesGroupPos;
			
			_execButton.gameObject.SetActiveRecursively(true);
			_detailButton.gameObject.SetActiveRecursively(true);
			
			// The slideshow only starts once the background has a texture.
			StartCardAnimation();
		}
		
		if( this.onLoadTexture != null )
			this.onLoadTexture( this, (_backImageTexture.mainTexture != null) );
	}
	
	private void OnLoad_POPTexture( UnityEngine.Object ab, object data )
	{
		if( _isDestroyed )
			return;
		
		Texture texture = null;
		if (ab != null)
		{
			texture = ab as Texture;
		}
		
		if (texture == null)
		{
			Debug.LogWarning( "Loaded Content is Not Texture." );
		}
		else
		{
			Debug.Log( "Load Texture" );
			Vector3 texScale = _popTexture.transform.localScale;
			// The POP image takes its texture's pixel size as its scale.
			texScale.x = texture.width;
			texScale.y = texture.height;
			_popTexture.transform.localScale = texScale;
			_popTexture.mainTexture = texture;
		}
	
		_popTexture.MarkAsChanged();

		// Placement needs both sizes, so it only runs once both textures are present.
		if (_backImageTexture.mainTexture != null && _popTexture.mainTexture != null)
		{
			Vector3 popSize 		= _popTexture.transform.localScale;
			Vector3 backSize		= _backImageTexture.transform.localScale;
			Vector3 popPos			= _popTexture.transform.localPosition;
			popPos.x				= (backSize.x - popSize.x) * 0.5f;
			popPos.y				= (backSize.y - popSize.y) * 0.5f;
			_popTexture.transform.localPosition = popPos;
			_popTexture.gameObject.SetActiveRecursively(true);
		}
	}
	
	private void OnClick() 
	{
	}
	
	private void OnTrigger(TDButtonPlayAnimation anim)
	{
		// The input block taken here is released in OnFinish.
		TDSceneManager.instance.BlockControl( true );
		if( target != null )
		{
			// A trigger on the object named "DetailButton" fills the detail view; any other
			// trigger fills the confirm view. The null check covers only target.
			if(anim.name == "DetailButton"){
				targetDetail.info = _info;
			}else{
				target.info = _info;
			}
			
		}else{
			Debug.LogWarning( "Confirm-Object is Not Found!" );
		}
	}
	
	private void OnFinish()
	{
		TDSceneManager.instance.BlockControl( false );
	}
	
	private void StartCardAnimation()
	{
		if(_info != null){
			// Moving the first ID to the end makes each call show the next sample: [7, 8, 9] loads
			// 7 and leaves [8, 9, 7]. The list belongs to the shared S105_GachaInfo entry, so
			// every holder of that entry sees the rotation.
			if( _info.sampleCardIDs.Count > 0 )
			{
				int cardId = _info.sampleCardIDs[0];
				_info.sampleCardIDs.RemoveAt(0);
				_info.sampleCardIDs.Add(cardId);
				
				AssetBundleLoader.instance.LoadAsset( TDAssetName.GetCardTexture( cardId, Card.CardSize.L ), new AssetBundleLoader.LoadAssetHandler( OnLoad_Card ), null, null, null, true, true );
				
				CardMap cardMap = CardMap.GetCard( cardId );
				if( cardMap != null )
				{
					SkillMap leaderSkillMap	= SkillMap.GetSkill( cardMap.leaderSkillId );	// リーダースキル
					SkillMap skillMap		= SkillMap.GetSkill( cardMap.nomalSkillId );
					
					// The leader skill gets its own line before the normal skill, and a missing
					// skill adds an empty string.
					string param = leaderSkillMap != null ? "　" + leaderSkillMap.skillName + "\n" : string.Empty;
					param += skillMap != null ? "　" + skillMap.skillName : string.Empty;
					
					// The bracketed hex codes are NGUI color tags: HP is green, ATK is red and the
					// skill names are blue, with white after each label.
					_cardParameter.text = cardMap.cardName + "\n" + "[33FF33]HP[FFFFFF]　 " + cardMap.hp.ToString() + "\n" + "[FF0000]ATK[FFFFFF]　" + cardMap.atk.ToString() + "\n" + "[3399FF]" + param;
				}
			}
		}
	}
	
	private void OnLoad_Card( UnityEngine.Object ab, object data )
	{
		if( _isDestroyed )
			return;
		
		Texture texture = null;
		if (ab != null)
		{
			texture = ab as Texture;
		}
		
		if( texture != null )
		{
			_popCardTextureList.Add(texture);
			_cardTexture.mainTexture = texture;
			_cardTexture.MakePixelPerfect();
			// MakePixelPerfect runs first, then the fixed card scale replaces the pixel size it
			// set.
			_cardTexture.transform.localScale = _gachaTextureScale;
			_cardSlideAnime.gameObject.SetActiveRecursively(true);
			_cardSlideAnime.Play();
		}else{
			// On failure, the ID that was just moved to the end is removed and the next card is
			// tried. If every ID fails, the list ends up empty and StartCardAnimation stops. This
			// removal also shrinks the shared entry's sample list.
			_info.sampleCardIDs.RemoveAt(_info.sampleCardIDs.Count - 1);
			StartCardAnimation();
		}
	}
	
	private void StopCardAnimation()
	{
		if( _cardSlideAnime != null )
		{
			_cardSlideAnime.Stop();
		}
	}
	
	private void OnEnd_CardAnimation()
	{
		// Called through the animation receiver's end event. Stopping and then starting again
		// shows the next sample in the rotation.
		StopCardAnimation();
		StartCardAnimation();
	}
}
