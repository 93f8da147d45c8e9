/*
 * Shows one stage entry in a stage list. Assigning info looks the stage up in StageMap and either
 * loads a banner texture from an asset bundle when the stage has an image id, or shows a stage
 * label and a background sprite chosen by stage type. Both paths set the clear count and clear
 * icon. Update shows the new marker only for new stages without the clear icon, and a tap forwards
 * info to the root unless its enabled value is 3.
 */
using UnityEngine;

public class S103_StagePanel : MonoBehaviour
{
    private UIRoot               _root;
    [SerializeField]
    private UISprite             _stageBg;
    [SerializeField]
    private UILabel              _stageNumber;
    [SerializeField]
    private UILabel              _stageName;
    [SerializeField]
    private UILabel              _clearCount;
    [SerializeField]
    private UISprite             _clearIcon;
    [SerializeField]
    private UISprite             _isNewObject;
    [SerializeField]
    private bool                 _isTail = false;
    private bool                 _isNew = false;
    private ProtocolStruct.StageInfo _info;
    
    public GameObject _texturePrefab;
    private UITexture _texture;
    private int _imageId;

    public UIRoot root
    {
        get
        {
            return _root;
        }
        set
        {
            _root = value;
        }
    }

    public bool isTail
    {
        get
        {
            return _isTail;
        }
        set
        {
            _isTail = value;
        }
    }
    
    public bool isNew
    {
        get
        {
            return _isNew;
        }
        set
        {
            _isNew = value;
        }
    }

    public ProtocolStruct.StageInfo info
    {
        get
        {
            return _info;
        }
        set
        {
            _info = value;
            // If the stage is not found, only the name shows an error text; number, count and icon
            // keep earlier values.
            StageMap stageData = StageMap.GetStage(info.stageId);
            if ( stageData == null )
            {
                ///リザルト画面から遷移すると、情報取得が失敗することがある
                _stageName.text   = "關卡名稱取得失敗";

            } else {

                _imageId = stageData.imageId;
                // A positive image id means the banner texture replaces both text labels and the
                // background sprite.
                if ( _imageId > 0 )
                {
                    _stageNumber.text = string.Empty;
                    _stageName.text   = string.Empty;
                    LoadTexture();
                }
                else
                {
                    // Type 0 uses the first background with a stage number; other types use the
                    // second, labelled only for limited stages.
                    if (stageData.type == 0)
                    {
                        _stageNumber.text = "關卡" + stageData.stageId;
                        TDGameObjectUtility.ChangeSpriteName(_stageBg, "global_banner_a");
                    }
                    else
                    {
                        TDGameObjectUtility.ChangeSpriteName(_stageBg, "global_banner_b");
                        if (stageData.type == (int)StageMap.StageType.LIMIT)
                        {
                            _stageNumber.text = "限定關卡";
                        }
                        else 
						{
							_stageNumber.text = string.Empty;
						}
                    }
                    _stageName.text   = stageData.stageName;
                }

                _clearCount.text       = info.numComp + "/" + stageData.areaNum; 
                _clearCount.enabled    = true;
                // The clear icon appears only when enabled equals 2; Update reads it to hide the
                // new marker.
                _clearIcon.enabled = info.enabled == 2;
            }
        }
    }
    
    public void LoadTexture()
    {
        StageMap stageData = StageMap.GetStage(info.stageId);
        string url = TDAssetName.GetStageBanner(_imageId);
        bool loadTexture = false;
        if(_texture != null)
        {
            var textureName = _texture.mainTexture.name;
            // Each dot-led run of letters, digits and dots is stripped from the url before
            // comparing with the loaded texture's name, so b.unity3d matches a texture named b and
            // is not reloaded.
            if(System.Text.RegularExpressions.Regex.Replace(url, "\\.[a-zA-Z.0-9]+", string.Empty) != textureName)
            {
                loadTexture = true;
            }
        }else
        {
            loadTexture = true;
        }
        if(loadTexture)
        {
            if(_texture != null)
            {
                // A different banner is destroyed before the asynchronous load; OnLoadTexture
                // creates a fresh object when the asset arrives.
                Object.Destroy(_texture.gameObject);
                _texture = null;
            }
            AssetBundleLoader.instance.LoadAsset(url, OnLoadTexture);
        }
        
        // Keeps an existing banner object's active state in line with the panel's.
        if(_texture != null && _texture.gameObject.active != this.gameObject.active)
        {
            _texture.gameObject.SetActiveRecursively(this.gameObject.active);
        }
    }
    
    public void OnLoadTexture(Object ab, object data)
    {
        if (ab != null)
        {
            var texture = ab as Texture;
            if (_texture == null)
            {
                // Created at z -20 under the panel with the panel's active state, before the asset
                // is checked for being a Texture.
                GameObject o = TDGameObjectUtility.CreateObjectFromPrefab(_texturePrefab, this.gameObject.transform);
                _texture = o.GetComponent<UITexture>();
                o.transform.localPosition = new Vector3(0f, 0f, -20f);
                o.SetActiveRecursively(this.gameObject.active);
            }
            if(texture == null)
            {
                Debug.Log("Loaded texture is Null");
                return;
            }
            if (_texture != null)
            {
                _texture.mainTexture = texture;
                _texture.enabled = true;
            }
            // Reached only after a texture was assigned, so the background stays visible when
            // loading yields nothing.
            _stageBg.gameObject.SetActiveRecursively(false);
        }
    }

    void OnEnable()
    {
        // For image banners the background sprite is hidden again whenever the panel is enabled.
        if(_imageId > 0)
        {
            _stageBg.gameObject.SetActiveRecursively(false);
        }
    }

    void Awake ()
    {
        _root = null;
    }

    void Start ()
    {
    }

    void Update ()
    {
        if (_isNewObject != null)
        {
            _isNewObject.gameObject.SetActiveRecursively ( isNew == true && _clearIcon.enabled == false );
        }
    }

    public void OnTapItem()
    {   
        if (_root != null)
        {
            if ( info.enabled != 3 )
			{
	            _root.SendMessage("OnTapItem", info);
			}
        }
    }
}
