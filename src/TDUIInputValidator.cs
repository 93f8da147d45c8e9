/*
 * Plugs a per-mode character filter into the UIInput on the same object; each typed character is
 * kept by returning it or rejected by returning '\0'.
 */
using UnityEngine;

public class TDUIInputValidator : MonoBehaviour {
	public enum Validation
	{
		None,
		Username,
		UserID,
		Comment,			//文章
		SerialCode,			//シリアルコード
	}
	
	public Validation logic;
	
	void Start ()
	{
		GetComponent<UIInput>().validator = Validate;
	}
	
	/// <summary>
	/// text is the input before ch. Example: UserID accepts ASCII letters and digits only while
	/// under 7 characters, so an eighth is refused.
	/// </summary>
	char Validate (string text, char ch)
	{
		if( logic == Validation.None )
		{
			return ch;
		}else if( logic == Validation.Username ){
			if (ch != ']' && ch != '[' && ch != '\\')
			{
				if (text.Length < 10) return ch;
			}
		}else if( logic == Validation.UserID ){
			if( ('A' <= ch && ch <= 'Z') ||
				('a' <= ch && ch <= 'z') ||
				('0' <= ch && ch <= '9') )
			{
				if (text.Length < 7) return ch;
			}
		}else if( logic == Validation.Comment){
			if (ch != ']' && ch != '[' && ch != '\\')
			{
				if (text.Length < 30) return ch;
			}
		}else if(logic == Validation.SerialCode){
			return ch;
		}
		return '\0';
	}
}
