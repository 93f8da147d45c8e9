/*
 * On scene start, turns off multi-touch and can wipe all PlayerPrefs when the system setting asks
 * for it. It then restores the three sound volumes from PlayerPrefs, registers the ten
 * inspector-assigned clips with the sound manager under its fixed sound-effect keys, and switches
 * to the configured boot scene. OnCloseAlert quits the application.
 */
using UnityEngine;

/// <summary>
/// ゲーム起動実行クラス
/// </summary>
public class UIRoot_S001_Boot : MonoBehaviour
{
    /// <summary>
    /// [初期表示シーン]
    /// </summary>
    [SerializeField]
    private TDSceneId _bootScene = TDSceneId.S100_Title;

    [SerializeField()]
    private AudioClip _tap;
    [SerializeField()]
    private AudioClip _dialogOK;
    [SerializeField()]
    private AudioClip _dialogNG;
    [SerializeField()]
    private AudioClip _slide;
    [SerializeField()]
    private AudioClip _select;
    [SerializeField()]
    private AudioClip _showDialog;
    [SerializeField()]
    private AudioClip _cardset;
    [SerializeField()]
    private AudioClip _levelup;
    [SerializeField()]
    private AudioClip _faily;
    [SerializeField()]
    private AudioClip _stamp;

    void OnStartScene()
    {
        Input.multiTouchEnabled = false;

        // アプリケーションを起動するたびにリセットしてデバッグしたい場合はこちら
        if (TDSystemSetting.instance.clearPlayerPrefs)
        {
            // Runs before the volume reads below, so after a wipe every volume falls back to the
            // sound manager's current value.
            PlayerPrefs.DeleteAll();
        }

        // PlayerPrefから音量を読み込む
        TDSoundManager soundManager = TDSoundManager.Instance;
        // The second argument is the fallback, so a key that was never saved leaves the manager's
        // existing volume unchanged.
        soundManager.SEVolume = PlayerPrefs.GetFloat(TDPlayerPrefKey.SVolume, soundManager.SEVolume);
        soundManager.BGMVolume = PlayerPrefs.GetFloat(TDPlayerPrefKey.BVolume, soundManager.BGMVolume);
        soundManager.VoiceVolume = PlayerPrefs.GetFloat(TDPlayerPrefKey.VVolume, soundManager.VoiceVolume);


        soundManager.SetSE(TDSoundManager.SE_TapSound, _tap);
        soundManager.SetSE(TDSoundManager.SE_DialogOK, _dialogOK);
        soundManager.SetSE(TDSoundManager.SE_DialogNG, _dialogNG);
        soundManager.SetSE(TDSoundManager.SE_Slide, _slide);
        soundManager.SetSE(TDSoundManager.SE_Select, _select);
        soundManager.SetSE(TDSoundManager.SE_ShowDialog, _showDialog);
        soundManager.SetSE(TDSoundManager.SE_CardSet, _cardset);
        soundManager.SetSE(TDSoundManager.SE_Levelup, _levelup);
        soundManager.SetSE(TDSoundManager.SE_Faily, _faily);
        soundManager.SetSE(TDSoundManager.SE_Stamp, _stamp);

        // No scene parameter is passed; the target is whatever scene the inspector set, Title by
        // default.
        TDSceneManager.instance.ChangeScene(_bootScene, null);
    }

    /// <summary>
    /// Quits the application when the alert is closed.
    /// </summary>
    void OnCloseAlert()
    {
        Application.Quit();
    }
}
