/*
 * Lists reward rows one at a time and then waits for the reward button. Callers first call
 * SetParam with the title and reward list, then call Show, WaitForButtonTap and Hide, each of
 * which returns a coroutine to yield on. Show creates one row per reward, slides it in from the
 * left and springs the draggable panel so it follows the growing table, then springs back to the
 * default position and enables the button. The isButtonTap and isSkip flags are shared between
 * these coroutines and the tap handler. Hide waits for the position tween to finish, then destroys
 * the rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class S105_ShopPresentWindow : MonoBehaviour
{
    [SerializeField]
    private TweenPositionX tween;

    [SerializeField]
    private UILabel titleName;

    [SerializeField]
    private UITable table;

    [SerializeField]
    private UILabel shopRankUp;

    [SerializeField]
    private UIButton rewardButton;

    [SerializeField]
    private UIDraggablePanel draggablePanel;

    [SerializeField]
    private S105_GachaPresentContent presentContentPrefab;

    private List<TDRewardData> presentsList;

    /// <summary>
    /// When true, the per-row slide and panel scrolling are skipped. Show clears it at the start.
    /// </summary>
    private bool isSkip { get; set; }

    /// <summary>
    /// The panel's resting position; scroll targets are offset from this point.
    /// </summary>
    private Vector3 _defaultDraggablePanelPositon = new Vector3(0, 150f, 0);

    /// <summary>
    /// Set by OnTapButton and polled by CoWaitForButtonTap. Show and Hide clear it so taps made
    /// during those steps are discarded.
    /// </summary>
    private bool isButtonTap = false;

    public Coroutine Show()
    {
        return StartCoroutine(CoShow());
    }

    private IEnumerator CoShow()
    {
        shopRankUp.text = string.Format("你的「{0}」LV提升！\n看板娘蕾拉送給您紀念品！", TDWording.GetShopLv(TDDataManager.instance.shopData.shoplevel));
        isSkip = false;
        table.gameObject.SetActiveRecursively(false);
        float duration = 0.5f;
        // Stays disabled until every row has been shown.
        rewardButton.isEnabled = false;
        draggablePanel.showScrollBars = UIDraggablePanel.ShowCondition.WhenDragging;
        table.gameObject.SetActiveRecursively(true);

        float time = 0.0f;
        int index = 0;

        int lowIndex = 0;
        foreach (TDRewardData pl in presentsList)
        {
            lowIndex++;
            isButtonTap = false;
            var content = TDGameObjectUtility.CreateObjectFromPrefab(presentContentPrefab, table.transform);
            content.SetItemContent(pl);
            // Zero-padded names keep name order equal to creation order past ten rows, for example
            // "002" sorts before "010".
            content.gameObject.name = string.Format("{0:D3}", index++);
            table.repositionNow = true;

            // Waits one frame so the table can apply repositionNow before the row is updated and
            // moved.
            yield return 0;

            content.UpdateObject();

            if (!isSkip)
            {
                duration = 0.2f;
                time = 0;

                while (time < duration)
                {
                    time += Time.deltaTime;

                    // Clamping makes the last step land exactly on t = 1.
                    if (time > duration)
                    {
                        time = duration;
                    }

                    float t = time / duration;
                    Vector3 pos = content.gameObject.transform.localPosition;
                    // Moves x from -20 at t = 0 to 125 at t = 0.5 and to 270 at t = 1, over 0.2
                    // seconds.
                    pos.x = -290f * (1f - t) + 270f;
                    content.gameObject.transform.localPosition = pos;
                    yield return 0;
                }
            }

            // Pins the final x, which also covers the skipped case where no slide ran.
            Vector3 basePos = content.gameObject.transform.localPosition;
            basePos.x = 270f;
            content.gameObject.transform.localPosition = basePos;

            if (!isSkip)
            {
                yield return new WaitForSeconds(0.3f);
                // lowIndex counts the rows shown so far, so the panel does not scroll after the
                // last row.
                if (lowIndex < presentsList.Count)
                {
                    SpringPanel springPanel = SetPanelPosition();
                    // The SpringPanel disables itself once it reaches its target, and that ends
                    // this wait.
                    while (springPanel.enabled)
                    {
                        yield return 0;
                    }
                }
            }

            if (!isSkip)
            {
                yield return new WaitForSeconds(0.0f);
            }
        }

        yield return 0;

        // After all rows are shown, springs back to the top with the default strength of 10.
        SpringPanel sp = SetDefaultPosition();
        while (sp.enabled)
        {
            yield return 0;
        }

        rewardButton.isEnabled = true;
        isButtonTap = false;
    }

    public void SetParam(string titleName, List<TDRewardData> presents)
    {
        this.titleName.text = titleName;
        presentsList = presents;
    }

    private SpringPanel SetPanelPosition()
    {
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(table.transform);
        // Target y is the default 150 plus the table height; a table 400 units high gives (0, 550,
        // 0).
        Vector3 pos = new Vector3(0, bounds.size.y, 0);

        SpringPanel panel = draggablePanel.GetComponent<SpringPanel>();
        // Reuses an existing SpringPanel if present, otherwise adds one.
        if (panel == null)
        {
            panel = draggablePanel.gameObject.AddComponent<SpringPanel>();
        }
        panel.target = _defaultDraggablePanelPositon + pos;
        panel.enabled = true;
        return panel;
    }

    private SpringPanel SetDefaultPosition(
        float strength = 10
    )
    {
        SpringPanel panel = draggablePanel.GetComponent<SpringPanel>();
        if (panel == null)
        {
            panel = draggablePanel.gameObject.AddComponent<SpringPanel>();
        }
        panel.target = _defaultDraggablePanelPositon;
        panel.strength = strength;
        panel.enabled = true;
        return panel;
    }

    private void OnTapButton()
    {
        isButtonTap = true;
    }

    public Coroutine WaitForButtonTap(bool ignoreSkipButton)
    {
        // Cleared before waiting, so a tap made earlier does not end the wait at once.
        isButtonTap = false;

        return StartCoroutine(CoWaitForButtonTap(ignoreSkipButton));
    }

    private IEnumerator CoWaitForButtonTap(bool ignoreSkipButton)
    {
        // Exits on a tap, or, when ignoreSkipButton is false, as soon as isSkip is true.
        while (!isButtonTap && (ignoreSkipButton || !isSkip))
        {
            yield return 0;
        }

        isButtonTap = false;
    }

    public Coroutine Hide()
    {
        return StartCoroutine(CoHide());
    }

    private IEnumerator CoHide()
    {
        rewardButton.isEnabled = false;
        float duration = 0.5f;

        // Only waits for a tween already running; this method does not start it.
        while (tween.enabled)
        {
            yield return 0;
        }
        rewardButton.isEnabled = true;
        isButtonTap = false;

        var tableItems = table.children;
        // Works from the front until the list is empty. Null entries are just removed from the
        // list, and non-null entries have their game objects destroyed first.
        while (tableItems.Count > 0)
        {
            if (tableItems[0] != null)
            {
                Destroy(tableItems[0].gameObject);
            }
            tableItems.RemoveAt(0);
        }
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
