/*
 * S120_NotifyTypeExt maps each S120_NotifyType to an icon sprite name, a target scene and a sprite
 * scale. S102_NotifyIcon uses these maps. Awake renames the object to the type's integer value and
 * sets the sprite name and scale from the type. num passes a count to the NotifyNumberIcon badge.
 * OnClick does nothing, messages the my-page root, shows a notice or changes scene, depending on
 * the type.
 */
using UnityEngine;

public static class S120_NotifyTypeExt {
	
	public static string sprite( this S120_NotifyType type ) {
		switch ( type ) {
			case S120_NotifyType.CAHT:
				return "mypage_icon_chat";
			case S120_NotifyType.PRESENT:
				return "mypage_icon_present";
			case S120_NotifyType.ASSIST:
				return "mypage_icon_assist";
			case S120_NotifyType.FRIEND:
				return "mypage_icon_friend";
			case S120_NotifyType.SCENARIO:
				return "mypage_icon_story";
			case S120_NotifyType.NOTICE:
				return "mypage_icon_info";
			case S120_NotifyType.RALBENOR:
				return "mypage_icon_ralbenor";
			case S120_NotifyType.RAID:
				return "mypage_icon_raid";
			case S120_NotifyType.RELIEF:
				return "mypage_icon_relief";
			case S120_NotifyType.COLLABO:
				return "mypage_icon_collabo";
			case S120_NotifyType.SHOSHINSYA:
				return "mypage_icon_shoshinsya";
			case S120_NotifyType.POSSESSEDITEM:
				return "mypage_icon_item";
			// Unlisted types fall back to the CAHT icon.
			default :
				return "mypage_icon_chat";				
		}
	}
	
	public static TDSceneId sceneId( this S120_NotifyType type ) {
		switch ( type ) {
		case S120_NotifyType.CAHT:
			return TDSceneId.S102_MyPage;
		case S120_NotifyType.PRESENT:
			return TDSceneId.S109_Present;
		case S120_NotifyType.ASSIST:
			return TDSceneId.S124_Friend;	//キャラ一覧のヘルパタブ表示
		case S120_NotifyType.FRIEND:
			return TDSceneId.S106_Friend;
		case S120_NotifyType.SCENARIO:
			return TDSceneId.S121_Scenario;
		case S120_NotifyType.RALBENOR:
			return TDSceneId.S110_Chain;
		case S120_NotifyType.RAID:
			return TDSceneId.S203_Raid;
		case S120_NotifyType.RELIEF:
			return TDSceneId.S203_Raid;
		case S120_NotifyType.COLLABO:
			return TDSceneId.S204_Collabo;
		case S120_NotifyType.NOTICE:
			// NOTICE has no scene; OnClick calls ShowMGNotice for it instead.
			return TDSceneId.None;
		case S120_NotifyType.SHOSHINSYA:
			return TDSceneId.S501_ShoshinsyaMission;
		case S120_NotifyType.POSSESSEDITEM:
			return TDSceneId.S105_PossessedItems;
		// Unlisted types lead back to the my-page scene.
		default :
			return TDSceneId.S102_MyPage;				
		}
	}
	
	/// <summary>
	/// Returns the sprite's local scale as width, height and a z of 1. Unlisted types get
	/// Vector3.zero, which leaves the sprite with no visible size.
	/// </summary>
	public static Vector3 spriteSize(this S120_NotifyType type ) {
		switch ( type ) {
		case S120_NotifyType.CAHT:
			return new Vector3( 90, 103, 1 );
		case S120_NotifyType.PRESENT:
			return new Vector3( 98, 111, 1 );
		case S120_NotifyType.ASSIST:
			return new Vector3( 96, 106, 1 );
		case S120_NotifyType.FRIEND:
			return new Vector3( 82, 105, 1 );
		case S120_NotifyType.SCENARIO:
			return new Vector3( 93, 106, 1 );
		case S120_NotifyType.NOTICE:
			return new Vector3( 82, 104, 1 );
		case S120_NotifyType.RALBENOR:
			return new Vector3( 87, 98, 1 );
		case S120_NotifyType.RAID:
			return new Vector3( 93, 105, 1 );
		case S120_NotifyType.RELIEF:
			return new Vector3( 93, 105, 1 );
		case S120_NotifyType.COLLABO:
			return new Vector3( 84, 83, 1 );
		case S120_NotifyType.SHOSHINSYA:
			return new Vector3( 86, 100, 1 );
		case S120_NotifyType.POSSESSEDITEM:
			return new Vector3( 73, 87, 1 );
		default:
			return Vector3.zero;
		}
	}
}


public class S102_NotifyIcon : MonoBehaviour 
{
	#region serialized members
	
	public NotifyNumberIcon numIcon;
	public UISprite sprite;
	[SerializeField] public S120_NotifyType type;
	#endregion
	
	private TDSceneId currentScene;
	
	void Awake()
	{
		name = ((int)type).ToString();
		
		sprite.spriteName = type.sprite();
		sprite.transform.localScale = type.spriteSize();
	}
	
	public int num
	{
		// A write-only setter; the count reaches the badge cast to uint.
		set{ numIcon.numNotifies = (uint)value; }
	}
	
	public void OnClick()
	{
		// CAHT does nothing here, even though sceneId maps it to my page.
		switch ( type ) {
		case S120_NotifyType.CAHT:
			break;
		case S120_NotifyType.ASSIST:
			// ASSIST does not change scene. It sends OnAssistIcon to the UIRoot_S102_MyPage
			// component on the object of that name, and does nothing if that object is absent.
			var go = GameObject.Find("UIRoot_S102_MyPage");
			if(go != null){
				var s102 = go.GetComponent<UIRoot_S102_MyPage>();
				s102.SendMessage("OnAssistIcon");
			}
			break;
		case S120_NotifyType.NOTICE:
			TDSceneManager.instance.ShowMGNotice(null, null, true);
			break;
		case S120_NotifyType.RALBENOR:
			// RALBENOR also passes "ralbenor" to the scene change.
			TDSceneManager.instance.ChangeScene( S120_NotifyTypeExt.sceneId(type), "ralbenor" );
			break;
		case S120_NotifyType.POSSESSEDITEM:
			// Records where the items scene should return to: my page if that scene is loaded,
			// otherwise the shop. The value is stored in callerItemSceneId before the scene
			// changes.
			if(TDSceneManager.instance.GetScene(TDSceneId.S102_MyPage) != null){
				currentScene = TDSceneId.S102_MyPage;
			}
			else{
				currentScene = TDSceneId.S105_Shop;
			}
			CommonDebug.Log(string.Format("戻り先シーンID:{0}", currentScene));
			TDDataManager.instance.callerItemSceneId = currentScene;
			TDSceneManager.instance.ChangeScene( S120_NotifyTypeExt.sceneId(type));
			break;
		default :
			TDSceneManager.instance.ChangeScene( S120_NotifyTypeExt.sceneId(type) );
			break;				
		}
	}
}
