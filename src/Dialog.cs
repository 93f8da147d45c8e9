/// <summary>
/// Dialog button results, plus a separate enum of dialog styles.
/// </summary>
public enum Dialog{
	OK, Cancel, YES, No, Close
}
public enum DialogStyle{
	None,
	YesNoDialog,
	ConfirmDialog,
	AlertDialog,
	GMNoticeDialog,
	ReviewDialog,
	YesNoDialog_W
}
