/// <summary>
/// Web view orientation choice: Portrait (0) or LandScape (1).
/// </summary>
public enum UniWebViewOrientation {
	Portrait,
	LandScape,
}
