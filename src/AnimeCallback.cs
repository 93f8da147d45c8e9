/// <summary>
/// アニメーション通知用delegate
/// </summary>
public delegate void AnimeCallback(object sender, object param);
