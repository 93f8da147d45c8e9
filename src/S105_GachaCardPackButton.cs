/*
 * Shows one gacha pack button whose image is loaded asynchronously when info is assigned. The
 * setter hides the image and badges and requests the pack image. OnLoad_PackTexture then shows the
 * image, and the button whose name marks it last in S105_GachaInfo.infos notifies
 * gachaCardPackButtonTarget. After OnDestroy, both paths return early.
 */
using System;
using UnityEngine;

public class S105_GachaCardPackButton : MonoBehaviour
{
    [SerializeField]
    private UITexture _packTexture;
    [SerializeField]
    private UISprite _newSprite;
    [SerializeField]
    private UISprite _saleSprite;

    public GameObject gachaCardPackButtonTarget;
    public UITable gachaCardPackButtons;


    private bool _isDestroyed = false;

    private S105_GachaInfo _info;
    public S105_GachaInfo info
    {
        get
        {
            return _info;
        }
        set
        {
            if (_isDestroyed)
                return;
            
            // Assigning the same info again does not reload; null only clears the field.
            if (_info != value)
            {
                _info = value;
                
                if (value != null)
                {
                    _packTexture.gameObject.SetActiveRecursively(false);
                    _newSprite.gameObject.SetActiveRecursively(false);
                    _saleSprite.gameObject.SetActiveRecursively(false);

                    // Step-up gachas use the inner gacha's id for the pack image.
                    if (info.type == GachaType.STEPUP)
                    {
                        AssetBundleLoader.instance.LoadAsset(TDAssetName.GetGachaPackImage(info.innerGachaId), OnLoad_PackTexture);
                    }
                    else
                    {
                        AssetBundleLoader.instance.LoadAsset(TDAssetName.GetGachaPackImage(info.gachaId), OnLoad_PackTexture);
                    }
                }
            }
        }
    }
    
    void Start()
    {
    }
    
    void Update()
    {
    }

    void OnDestroy()
    {
        // Load callbacks can arrive after destruction; this flag makes them and the setter return
        // early.
        _isDestroyed = true;
    }
    
    //--------------------------------------------------------------------
    //画像の読み込み
    //--------------------------------------------------------------------
    void OnLoad_PackTexture(UnityEngine.Object ab, System.Object data)
    {
        if (_isDestroyed)
            return;
        
        Texture texture = null;
        if(ab != null)
        {
            texture = ab as Texture;
        }

        // The image object is shown even when the load did not yield a texture.
        _packTexture.gameObject.SetActiveRecursively(true);
        
        if(texture != null)
        {
            _packTexture.mainTexture = texture;
            _packTexture.transform.localScale = new Vector3(100, 100, 1);
        }
        else
        {
            Debug.LogWarning("Loaded Content is Not Texture.");
        }
        
        _newSprite.gameObject.SetActiveRecursively(false);
        _saleSprite.gameObject.SetActiveRecursively(false);
        
        // The object name must parse as an integer index; with three infos, the button named "2"
        // sends packAlpha.
        if (S105_GachaInfo.infos.Count == int.Parse(this.gameObject.name) + 1)
        {
            gachaCardPackButtonTarget.SendMessage("packAlpha");
        }
    }
    
}
