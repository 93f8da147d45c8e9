using UnityEngine;

/// <summary>
/// ドロップアイテムの表示
/// </summary>
public partial class RaidBattleDropItem : MonoBehaviour {

	#region Inspector

	/// <summary>
	/// ボーンアニメーション
	/// </summary>
	[SerializeField]
	private SmoothMoves.BoneAnimation _boneAnimation = null;

	#endregion

	public bool isPlay = false;

	/// <summary>
	/// ボーンアニメーション名
	/// </summary>
	public string animationName = string.Empty;

	// Use this for initialization
	private void Start()
	{
		_boneAnimation.playAutomatically = false;
	}
	
	// Update is called once per frame
	private void Update()
	{
		// Once the animation stops, this condition holds on every frame, so each frame schedules
		// another Remove until the object is destroyed.
		if( this.isPlay && this._boneAnimation != null && this._boneAnimation.isPlaying == false )
		{
			this.Invoke("Remove", 1.5f);
		}
	}

	/// <summary>
	/// 削除
	/// </summary>
	private void Remove()
	{
		Destroy( this.gameObject );
	}

	/// <summary>
	/// 出現させます。
	/// </summary>
	public void Play()
	{
		this.isPlay = true;
		// Stopping before playing restarts the animation from the beginning if it is already
		// running.
		this._boneAnimation.playAutomatically = false;
		this._boneAnimation.Stop();
		this._boneAnimation.Play( animationName );
	}
}
