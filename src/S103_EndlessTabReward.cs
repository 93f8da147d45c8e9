/*
 * Fills the reward tab's table container with the current endless event's reward list whenever the
 * tab is selected.
 */
using UnityEngine;

public class S103_EndlessTabReward : MonoBehaviour
{
    [SerializeField]
    private TDUITableContainer container;

	void Start ()
    {
    }

    void Update ()
    {
    }

    public void OnSelectedTab ()
    {
        TDEndlessData data = TDDataManager.instance.currentEndlessData;
        container.SetContents (data.rewardInfo.ToArray ());
    }
}
