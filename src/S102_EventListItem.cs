/*
 * Represents one event entry, used both as a row in the list and as the copy shown in the detail
 * view. SetData fills the date and title labels and asks AssetBundleLoader for the banner texture,
 * which arrives later through OnLoadTexture. A tap on the item is passed to the S102_NewArrival in
 * target. A tap on the banner opens the event's link. enabledBannerTap switches the banner
 * parent's collider and any parent UIButton together.
 */
using UnityEngine;

public class S102_EventListItem : MonoBehaviour 
{
	public UITexture texture;
	public UILabel datelabel;
	public UILabel label;
	public TDEventData data;
	[HideInInspector] public S102_NewArrival target;
	
	private bool _enabledBannerTap = true;
	
	public bool enabledBannerTap {
		get { return _enabledBannerTap; }
		set {
			_enabledBannerTap = value;
			if (texture != null && texture.transform.parent.collider != null) {
				texture.transform.parent.collider.enabled = value;
				var parentButton = NGUITools.FindInParents<UIButton>(texture.gameObject);
				if (parentButton) {
					parentButton.enabled = value;
				}
			}
		}
	}
	
	void Awake()
	{
	}
	
	void OnTap()
	{
		if ( target != null )
		{
			target.OnTapItem( this );
		}
	}
	
	void OnTapBanner()
	{
		if (data.link != string.Empty) 
		{
			Application.OpenURL(data.link);		
		}
	}
	
	public void SetData( TDEventData ed )
	{
		data = ed;
		// Month and day are zero-padded, so a start date of March 5 shows as 03/05～.
		datelabel.text = string.Format("{0:D2}/{1:D2}～", ed.startDate.Month, ed.startDate.Day) ;
		string title = string.Format("{0}", ed.title);
		label.text = title;
		
		// The id is padded to five digits, so id 42 loads the bundle Event_00042.
		string bundleString = string.Format("Event_{0:D5}", ed.id);		// EventData
		if( texture.mainTexture != null )
		{
			Debug.Log("has texture");
			// The old banner is cleared so it is not shown while the new bundle loads.
			texture.mainTexture = null;
		}
		AssetBundleLoader.instance.LoadAsset(bundleString, OnLoadTexture);
	}
	
	public void OnLoadTexture( Object ab, object data )
	{
		if( ab != null )
		{
			Texture t = ab as Texture;
			if( texture == null) 
			{
				Debug.Log("texture is Null");
				return;
			}
			if( t == null ) 
			{
				Debug.Log("Loaded texture is Null");
				return;
			}
			Debug.Log("Load Texture");
			texture.mainTexture = t;
		}
	}
}
