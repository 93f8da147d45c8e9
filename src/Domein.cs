/// <summary>
/// Server target codes 0 to 9; Pending marks the mock server.
/// </summary>
public enum Domein
{
	Local        =0,
	Inside       =1,
	WifiTest     =2,
	Outside      =3,
	Pending      =4, // モックサーバ
	Release      =5,
	IBTest       =6,
	SemiRelease  =7,
	IBDevelop    =8,
	IBTestInternal =9,
}
