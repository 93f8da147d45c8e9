/*
 * Keeps the particle object hidden on enable and on OnStartScene, showing it only when OnFinish is
 * called; enabling also reloads the reward icon.
 */
using UnityEngine;

public class S103_SRankReward : MonoBehaviour
{
    public TweenPosition tween;
    
    public GameObject particle;
    
    public RewardIcons rewardIcon;

    public UILabel label;

    void Start ()
    {
    }
    
    void OnStartScene ()
    {
        particle.gameObject.SetActiveRecursively (false);
    }
    
    void OnEnable()
    {
        particle.gameObject.SetActiveRecursively (false);
        
        rewardIcon.Reload ();
    }
    
    void OnFinish() 
    {
        particle.gameObject.SetActiveRecursively (true);
    }

    void Update ()
    {
    }
}
