/// <summary>
/// エラーコードクラス
/// </summary>
public class ErrorCode {


}
