/// <summary>
/// AppserialInfo.type: how a linked application is rewarded. Serial: a serial code is handed to
/// the linked application. Access: starting the linked application is enough.
/// </summary>
public enum AppserialType
{
	Serial = 0,
	Access = 1,
}
