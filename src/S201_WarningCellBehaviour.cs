/*
 * Animates a warning on a single cell with the same phases and timings as the line warning. The
 * object destroys itself at the end of the fade-out, or in the LateUpdate after ForceHide.
 * SetDetail starts the grow-in from hidden or, if the warning is already showing, restarts the
 * flash with a longer view time.
 */
using UnityEngine;

public class S201_WarningCellBehaviour : MonoBehaviour 
{
	public bool isVisible
	{
		get { return meshRenderer.enabled; }
		set { meshRenderer.enabled = value; }
	}

	// ============================================================================ //
	private enum WarningPhase
	{
		Hide = 0x00,
		HideToShow,
		ShowAndFlash,
		ShowToHide,
	}
	
	// ============================================================================ //
	[SerializeField]
	private SmoothMoves.Sprite		sprite;
	[SerializeField]
	private MeshRenderer			meshRenderer;
	
	private float					showTime;
	private float					viewTime;
	private float					duration;
	private float					hideTime;

	private float					currentTime;
	private WarningPhase			phase;
	private bool					_forceHide = false;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( phase != WarningPhase.Hide ) currentTime += Time.deltaTime;
		if( phase != WarningPhase.Hide )
		{
			float a = 0;
			switch( phase )
			{
			case WarningPhase.HideToShow:
				a = Mathf.Clamp01( currentTime/showTime );
				transform.localScale = new Vector3(1, a, 1);
				sprite.SetColor( new Color(1, 1, 1, a) );
				if( a >= 1 ) 
				{
					phase = WarningPhase.ShowAndFlash;
					currentTime = 0;
				}
				break;
			case WarningPhase.ShowAndFlash:
				// A two-second sine flash; with a non-positive viewTime the timer restarts each
				// second and the cell never reaches the fade-out.
				a = Mathf.Clamp01( (Mathf.Sin( currentTime*Mathf.PI ) + 1)/2 );
				transform.localScale = new Vector3(1, 1, 1);
				sprite.SetColor( new Color(1, 1, 1, a) );
				if( (viewTime > 0 && currentTime > viewTime) || (viewTime <= 0 && currentTime > 1.0f) )
				{
					if( viewTime > 0 ) phase = WarningPhase.ShowToHide;
					currentTime = 0;
				}
				break;
			case WarningPhase.ShowToHide:
				a = 1 - Mathf.Clamp01( currentTime/showTime );
				transform.localScale = new Vector3(1, a, 1);
				sprite.SetColor( new Color(1, 1, 1, a) );
				if( a <= 0 ) 
				{
					phase = WarningPhase.Hide;
					currentTime = 0;
					// Fading out removes the whole GameObject, so each cell warning is used only
					// once.
					Destroy( gameObject );
				}
				break;
			}
		}
	}

	void LateUpdate()
	{
		if( _forceHide )
		{
			phase = WarningPhase.Hide;
			Destroy( gameObject );
		}
	}
	
	// ============================================================================ //
	public void ForceHide()
	{
		_forceHide = true;
	}

	/// <summary>
	/// Unlike the line warning, this does not clear _forceHide, so a pending ForceHide still
	/// destroys the object in LateUpdate.
	/// </summary>
	public void SetDetail( S201_AreaEvenDetail_WarningCell e )
	{
		showTime = e.showTime;
		// viewTime 1 with showTime 0.5 gives 1.2 from hidden and 1.7 when already showing.
		viewTime = e.viewTime + 0.2f;
		hideTime = e.hideTime;
		currentTime = 0.0f;
		isVisible = true;
		if( phase == WarningPhase.Hide )
		{
			phase = WarningPhase.HideToShow;
		}
		else
		{
			viewTime += showTime;
			phase = WarningPhase.ShowAndFlash;
		}
	}
}
