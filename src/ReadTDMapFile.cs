/// <summary>
/// マップデータ読み込み通知用delegate
/// </summary>
public delegate void ReadTDMapFile(string json);
