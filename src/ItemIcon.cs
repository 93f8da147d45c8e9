/*
 * Loads and shows the icon for itemId. It checks each frame for a change and asks the asset bundle
 * loader for the asset named by the id. The completion callback replaces any previous icon with a
 * new child instance.
 */
using UnityEngine;
using System;

/// <summary>
/// ItemIcon.
/// </summary>
public class ItemIcon : MonoBehaviour
{
    [SerializeField] public int itemId;
    private int _loadingItemId;
    private GameObject _itemImage;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Because _loadingItemId starts at 0, an itemId of 0 triggers no load until a different id
        // has been set.
        if (itemId != _loadingItemId)
        {
            _loadingItemId = itemId;
            string assetName = TDAssetName.GetItemIcon(itemId);
            AssetBundleLoader.instance.LoadAsset(assetName, OnLoadIconComplete, null, null, null, true, true);
        }
    }

    public void OnLoadIconComplete(UnityEngine.Object assetBundle, object data = null)
    {
        if(_itemImage)
        {
            Destroy(_itemImage);
        }
        _itemImage = Instantiate(assetBundle) as GameObject;

        _itemImage.transform.parent = transform;
    }
}
