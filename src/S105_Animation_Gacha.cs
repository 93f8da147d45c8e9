/*
 * Plays the card-draw animation for a gacha result and then hands off to the result panels.
 * PlayGacha hides the scene chrome, shows a loading indicator and requests one texture per
 * cardInfo entry. OnLoadTexture stores each texture by its index and counts loadCount down; at
 * zero it loads the draw sound. onLoadSound applies the textures, lowers the BGM, plays the sound
 * and starts the "gatya" clip. EndAnimation runs either after the clip-end event's two-second wait
 * or from OnSkip, and it restores the BGM and slides in the result panels.
 */
using UnityEngine;
using System.Collections;
using ProtocolStruct;

//http://docs.unity3d.com/jp/current/Manual/Events.html
public class S105_Animation_Gacha : MonoBehaviour
{
    public int updateOrder;

    public GameObject animCard;

    public GameObject getCard0;
    public GameObject getCard1;
    public GameObject getCard2;
    public GameObject getCard3;
    public GameObject getCard4;
    public GameObject getCard5;
    public GameObject getCard6;
    public GameObject getCard7;
    public GameObject getCard8;
    public GameObject getCard9;

    public S105_GachaCardResult result;
    public Animation anim;
    public Animation gachaPanel;
    public Animation resultPanel;
    public Animation result10Panel;
    public Animation gachaPresentPanel;

    /// <summary>
    /// One entry per drawn card; its length sets how many texture loads PlayGacha waits for, and
    /// its order maps to the texture and getCard slots.
    /// </summary>
    public CardInfo[] cardInfo;

    public GameObject[] cardEffects = new GameObject[0];

    public Texture[] textures;
    public AudioClip se;
    private int loadCount = 0;
    /// <summary>
    /// Volume before ducking in onLoadSound, restored by EndAnimation.
    /// </summary>
    private float _prevBGMVolume = 0;

    /// <summary>
    /// True while loading and after the animation ends; OnSkip does nothing while it is set, so
    /// skipping only works while the clip is playing.
    /// </summary>
    private bool _detectSkip = false;

    public enum CardSize
    {
        S,
        M,
        L,
        X
    }

    void Awake()
    {
        // Calls AnimEventEnd when the "gatya" clip reaches its end, which starts the two-second
        // wait before EndAnimation.
        AnimationEvent ae = new AnimationEvent();
        ae.time = anim.animation["gatya"].length;
        ae.functionName = "AnimEventEnd"; 

        animation["gatya"].clip.AddEvent(ae);
        textures = new Texture[10];
    }

    public void PlayGacha()
    {
        anim.Stop("gatya");

        _detectSkip = true;

        if (TDSceneManager.instance != null)
        {
            TDSceneManager.instance.HideBackground();
            TDSceneManager.instance.HideFooter();
            TDSceneManager.instance.HideHeader();
        }

        if (NaviCharacter.main != null)
        {
            NaviCharacter.main.HideCharacter(NaviCharacter.Position.None, true);
        }

        // Set before any load is requested so each callback counts down from the full card total.
        loadCount = cardInfo.Length;
        textures = new Texture[10];

        TDSceneManager.instance.indicator.ShowIndicator(
            Indicator.Mode.Loading,
            IndicatorPosition.Center,
            IndicatorProgressType.Percentage,
            true, false);

        for (int i = 0; i < cardInfo.Length; i++)
        {
            LoadTexture(cardInfo[i].cardId, CardSize.L, i);
        }
    }

    public Coroutine LoadTexture(int id, CardSize size = CardSize.M, int index = 0)
    {
        // For example, id 42 with CardSize.L gives "Card_00042L": the id is zero-padded to five
        // digits and the enum name is appended.
        string assetName =  string.Format("Card_{0:D5}{1}", id, size);

        return AssetBundleLoader.instance.LoadAsset(assetName, OnLoadTexture, null, null, index, true, true);
    }

    void OnLoadTexture(Object assetBundle, object data = null)
    {
        if (assetBundle != null && data != null)
        {
            Texture texture = assetBundle as Texture;
            if (texture != null)
            {
                if (data is int)
                {
                    int index = (int)data;
                    // The index passed through LoadTexture is the card's slot; indexes of 10 or
                    // more are dropped because textures holds ten slots.
                    if (index < textures.Length) textures[index] = texture;
                }
                
            }
        }


        // loadCount is decremented inside this expression, so each callback counts once whether or
        // not it delivered a texture, and the sound load starts only after the last one.
        TDSceneManager.instance.indicator.progress = 0.5f - (loadCount -= 1) / cardInfo.Length;
        if (loadCount <= 0)
        {
            AssetBundleLoader.instance.LoadAsset("Audio_Gatya_01", onLoadSound, null, null, null, true, true);
        }
    }

    public void onLoadSound(Object assetBundle, object data = null)
    {
        if (assetBundle != null)
        {
            AudioClip clip = assetBundle as AudioClip;
            if (clip != null)
            {
                se = clip;
            }
        }
        TDSceneManager.instance.indicator.progress = 1.0f;




        animCard.renderer.material.mainTexture = textures[0];

	    GameObject[] gets = new GameObject[]{
			getCard0,
			getCard1,
			getCard2,
			getCard3,
			getCard4,
			getCard5,
			getCard6,
			getCard7,
			getCard8,
			getCard9,
		};

        for (int i = 0; i < textures.Length; ++i)
        {
            if (i < gets.Length && gets[i] != null)
            {
                gets[i].renderer.material.mainTexture = textures[i];
            }
        }

        this.transform.localPosition = Vector3.zero;


        _prevBGMVolume = TDSoundManager.Instance.BGMVolume;
        // Ducks the BGM to a quarter while the draw sound plays, e.g. 0.8 becomes 0.2 over 0.3
        // seconds.
        TDSoundManager.Instance.TweenBGMVolume(TDSoundManager.Instance.BGMVolume * 0.25f, 0.3f);
        
        TDSceneManager.instance.indicator.HideIndicator();
        
        TDSoundManager.Instance.PlayAudio(se);
        // From here OnSkip is allowed until EndAnimation sets the flag again.
        _detectSkip = false;
        
        this.gameObject.SetActiveRecursively(true);
        
        for (int i = 0; i < gets.Length; ++i)
        {
            // Slots left without a texture, such as the unused ones when fewer than ten cards were
            // drawn, are hidden together with their matching effect.
            if (gets[i] != null && gets[i].renderer.material.mainTexture == null)
            {
                gets[i].gameObject.SetActiveRecursively(false);

                if (cardEffects != null && i < cardEffects.Length)
                {
                    cardEffects[i].gameObject.SetActiveRecursively(false);
                }

            }

        }
        anim.Play("gatya");


    }

    // = "AnimEventEnd"
    public IEnumerator AnimEventEnd()
    {
        CommonDebug.Log("AnimEventEnd");
        // Waits two seconds after the clip ends before handing off to the result panels.
        yield return new WaitForSeconds(2);
        EndAnimation();
    }

    public void OnSkip()
    {
        if (_detectSkip)
            return;

        CommonDebug.Log("OnSkip");
        anim.Stop();
        EndAnimation();
    }

    private void EndAnimation()
    {
        _detectSkip = true;

        TDSoundManager.Instance.StopSE();
        TDSoundManager.Instance.TweenBGMVolume(_prevBGMVolume, 0.5f);

        TDActiveAnimation.Play(gachaPanel, "S104_Card_Slide", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);
        // Only the result10Panel handle is kept, so result.onFinished runs when that reverse slide
        // completes.
        TDActiveAnimation aa = TDActiveAnimation.Play(result10Panel, "S104_Card_Slide", AnimationOrTween.Direction.Reverse, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);

        if (TDDataManager.instance.gachaData.presents != null && TDDataManager.instance.gachaData.presents.Count > 0)
        {
            TDActiveAnimation.Play(gachaPresentPanel, "GachaPresentAnimation", AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DoNotDisable);
        }

        if (result != null)
        {
            result.ClearSelector();
            aa.onFinished = result.onFinished;
            result.gameObject.SetActive(true);
        }

        // Deactivating this object last hides the draw animation and its cards until onLoadSound
        // reactivates it.
        this.gameObject.SetActiveRecursively(false);
    }
}
