/*
 * Menu button that exposes its label, background, localize component and target scene id. On tap
 * it finds the UIRoot_S120_Menu above it and passes itself to OnClickSceneChangeButton.
 */
using UnityEngine;

public class S120_Button : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private UISprite _background;

	[SerializeField]
	private UILocalize _localize;

	[SerializeField]
	private TDSceneId _sceneId;

	public UILabel label
	{
		get
		{
			return this._label;
		}
	}

	public UISprite background
	{
		get
		{
			return this._background;
		}
	}

	public UILocalize localize
	{
		get
		{
			return this._localize;
		}
	}

	public TDSceneId sceneId
	{
		get
		{
			return this._sceneId;
		}
		set
		{
			this._sceneId = value;
			UIButton component = base.GetComponent<UIButton>();
		}
	}

	private void Start()
	{
		UIButton component = base.GetComponent<UIButton>();
	}

	public void OnTap()
	{
		UIRoot_S120_Menu uIRoot_S120_Menu = NGUITools.FindInParents<UIRoot_S120_Menu>(base.gameObject);
		uIRoot_S120_Menu.OnClickSceneChangeButton(this);
	}
}
