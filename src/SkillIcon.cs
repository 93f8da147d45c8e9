using UnityEngine;

public class SkillIcon : MonoBehaviour
{
	[SerializeField] public UISprite skillSprite;
	[SerializeField] public int     iconId;
	private int loadedId;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// loadedId is never updated here, so the sprite name is set again every frame while iconId
		// differs from it.
		if (skillSprite != null && iconId != loadedId) {
			// Pads the id to three digits, so an iconId of 7 gives "skillitem_007".
			string newSpriteName = string.Format ("skillitem_{0:D3}", iconId);
			skillSprite.spriteName = newSpriteName;
		} 
	}
}
