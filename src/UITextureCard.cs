/*
 * Loads a card image from an asset bundle by id and size and shows it as a UITexture child created
 * from a prefab, placed so the chosen pivot sits at this object's origin. LoadTexture records the
 * id, size and scale and sets isLoading. OnLoadTexture, the loader callback, ignores any texture
 * whose name does not match the latest request, so only the most recent card appears.
 * UnloadTexture clears isLoading, so a late callback only flags completion and builds nothing.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class UITextureCard : MonoBehaviour {
	
	[SerializeField] GameObject texturePrefab;
	[SerializeField] UITexture texture;
	
	/** ロード中～ロード完了後の表示の合間 */
	public bool isLoadComplete;
	private bool isLoading;
	
	/** ピボットを合わせる位置 **/
	[SerializeField] UIWidget.Pivot _pivot = UIWidget.Pivot.Center;
	/// <summary>
	/// Setting the pivot moves the current texture at once.
	/// </summary>
	public UIWidget.Pivot pivot {
		set { _pivot = value; fitPivot(); }
		get { return _pivot; }
	}
	/// <summary>
	/// Stays -1 until a load starts. It builds the expected asset name that rejects callbacks for
	/// superseded requests.
	/// </summary>
	private int _id = -1;
	
	/** テクスチャのスケール調整 **/
	public Vector2 scale{get;set;}
	public Card.CardSize size{get;set;}
	
	public bool isFitPivot = true;
	
	/** コライダー **/
	[SerializeField] bool isColliderEnabled = true;

	void Start () {}
	void Update() {}
	void OnPreRender() {}
	
	/**
	 * カードの画像をロードする
	 */ 
	public virtual Coroutine LoadTexture(int id, Card.CardSize size = Card.CardSize.M, bool detachPrevImage = false)
	{
		// The scale comes from Card.GetCardSize for the requested size.
		return this.LoadTexture(id, Card.GetCardSize(size), size, detachPrevImage);
	}
	
	public Coroutine LoadTexture(int id, Vector2 scale, Card.CardSize size = Card.CardSize.M, bool detachPrevImage = false)
	{
		isLoading = true;
		isLoadComplete = false;
		
		this.size = size;
		this.scale = scale;
		_id = id;
		
		// For example, id 42 with size L gives "Card_00042L".
		string assetName = string.Format("{0}{1}{2}", "Card_", id.ToString("D5"), size.ToString());
		if(texture != null) {
			Destroy(texture.gameObject);
			texture = null;
		}
		return AssetBundleLoader.instance.LoadAsset(
			assetName, OnLoadTexture, null, null, assetName, true
		);
	}
	
	/**
	 * アセットバンドルの読み込み完了時に呼び出されるメソッド
	 * UITextureを生成
	 */
	protected virtual void OnLoadTexture(UnityEngine.Object assetBundle, object data = null) 
	{
		if (!isLoading) {
			isLoadComplete = true;
			return;
		}
		
		try {
			if (assetBundle != null) {
				Texture loadedtexture = assetBundle as Texture;
				
			  	string compareName = string.Format("{0}{1}{2}", "Card_", _id.ToString("D5"), size.ToString());
				// Dotted suffixes are removed before the names are compared, so "Card_00042L.png"
				// becomes "Card_00042L".
				string loadedName = Regex.Replace(loadedtexture.name, @"\.[a-zA-Z.0-9]+", string.Empty);
				
			  	// This is a stale result from an earlier request. It is dropped without changing
			  	// isLoadComplete, so the newer load is still awaited.
			  	if (loadedName != compareName) {
					return;
			  	}	
	
				if(loadedtexture != null && gameObject != null) {
					if(texture != null) {
						Destroy(texture.gameObject);
						texture = null;
					}
					
					// UI生成
					GameObject cloneObj = TDGameObjectUtility.CreateObjectFromPrefab(texturePrefab, gameObject.transform);
					
					// テクスチャ設定
					texture = cloneObj.GetComponent<UITexture>();
					// The clone copies this object's active state.
					cloneObj.SetActiveRecursively(gameObject.active);
					if(texture != null) {
						if (!isColliderEnabled) {
							texture.collider.enabled = isColliderEnabled;
						}
						texture.mainTexture = loadedtexture;
						texture.transform.localScale = scale;
						fitPivot();
						texture.enabled = true;
					}
					isLoadComplete = true;
					return;
		
				} else {
					throw new System.Exception("CardLoadError / texture or gameobject is NULL");
				}
			} else {
				throw new System.Exception("CardLoadError / assetBundle is NULL");
			}
		} catch (System.Exception ex) { 
			Debug.LogWarning(ex.ToString());
			isLoadComplete = true;
			return;
		}
	}
	
	/**
	 * カードのテクスチャアンロード
	 */ 
	public void UnloadTexture()
	{
		isLoading = false;
		// Only a finished load has a texture to destroy. A pending load is cancelled just by
		// clearing isLoading.
		if (isLoadComplete) {
			isLoadComplete = false;
			if(texture != null) {
				Destroy(texture.gameObject);
				texture = null;
			} 
		}
		
	}
	
	/**
	 * Pivotからの位置調整
	 */ 
	private void fitPivot()
	{
		if (!isFitPivot) {
			return;
		}
		
		// The texture is centre-pivoted, so it shifts by half its scale toward the opposite side:
		// TopLeft with scale (200, 300) gives (100, -150). Pivots not listed stay at (0, 0), and z
		// is always 1.
		float x = 0;
		float y = 0;
		switch( _pivot ) {
			case UIWidget.Pivot.Left:
				x = 1 * scale.x/ 2f;
				y = 0;
				break;
			case UIWidget.Pivot.Center:
				x = 0;
				y = 0;
				break;
			case UIWidget.Pivot.Right:
				x = -1 * scale.x / 2f;
				y = 0;
				break;
			case UIWidget.Pivot.TopLeft:
				x = 1 * scale.x / 2f;
				y = -1 * scale.y / 2f;
				break;
			case UIWidget.Pivot.Top:
				x = 0;
				y = -1 * scale.y / 2f;
				break;
			case UIWidget.Pivot.TopRight:
				x = -1 * scale.x / 2f;
				y = -1 * scale.y / 2f;
				break;
			case UIWidget.Pivot.BottomLeft:
				x = 1 * scale.x / 2f;
				y = 1 * scale.y / 2f;
				break;
			case UIWidget.Pivot.Bottom:
				x = 0;
				y = 1 * scale.y / 2f;
				break;
			case UIWidget.Pivot.BottomRight:
				x = -1 * scale.x / 2f;
				y = 1 * scale.y / 2f;
				break;
		}
		if (texture != null) {
			texture.transform.localPosition = new Vector3(x, y, 1);
		}
	}
}
