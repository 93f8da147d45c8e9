/// <summary>
/// Enemy spawn effect codes 0 to 4; None is zero.
/// </summary>
public enum EnemyPopEffect
{
	None           = 0,
	Landing		   = 1,
	Warning        = 2,
	WarningLanding = 3,
	WarningLine    = 4,
}
