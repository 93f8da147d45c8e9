/*
 * Animates a warning marker through hide, grow-in, flash and shrink-out phases each frame.
 * SetDetail starts or extends the warning, and Update advances the phase by elapsed time.
 * ForceHide sets a flag that LateUpdate applies after Update, so the marker stays invisible until
 * the next SetDetail.
 */
using UnityEngine;

public class S201_WarningBehaviour : MonoBehaviour 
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
			float a = 0.0f;
			switch( phase )
			{
			case WarningPhase.HideToShow:
				// Grows vertically and fades in together over showTime seconds.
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
				// Alpha follows a sine with a two-second period: 0.5 at t = 0, 1 at 0.5 s and 0 at
				// 1.5 s. If viewTime is not positive, the timer restarts each second and the flash
				// never ends.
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
				// Shrinks and fades out over showTime as well.
				a = 1 - Mathf.Clamp01( currentTime/showTime );
				transform.localScale = new Vector3(1, a, 1);
				sprite.SetColor( new Color(1, 1, 1, a) );
				if( a <= 0 ) 
				{
					phase = WarningPhase.Hide;
					currentTime = 0;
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
			// Only alpha is cleared; the renderer stays enabled and the flag stays set until
			// SetDetail, so later frames keep hiding.
			sprite.SetColor( new Color(1, 1, 1, 0) );
		}
	}
	
	// ============================================================================ //
	public void ForceHide()
	{
		_forceHide = true;
	}

	public void SetDetail( S201_AreaEvenDetail_Warning e )
	{
		showTime = e.showTime;
		// Adds 0.2 s of flash. If the warning is already showing, the grow-in is skipped and its
		// time is added instead, e.g. viewTime 1 and showTime 0.5 give 1.2 from hidden or 1.7 when
		// showing.
		viewTime = e.viewTime + 0.2f;
		hideTime = e.hideTime;
		currentTime = 0.0f;
		_forceHide = false;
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
