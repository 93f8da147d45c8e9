using UnityEngine;

public class S104_SortListContent : MonoBehaviour
{
    /// <summary>
    /// 表示するラベル。
    /// </summary>
    [SerializeField]public UILabel label;

    /// <summary>
    /// オーナーとなるイベントを持つゲームオブジェクト。
    /// </summary>
    public GameObject owner;

    /// <summary>
    /// 選択中のソート方式。
    /// </summary>
    public SortType sort;

    /// <summary>
    /// Start処理。
    /// </summary>
    void Start()
    {
        // The label is set only once at Start, so changing sort later does not update the text.
        label.text = TDCardUtility.GetSortTypeString(sort);
    }

    /// <summary>
    /// アイテムをタップすると呼ばれるメソッド。
    /// </summary>
    void OnTap()
    {
        if (owner != null) {
            // The owner must have a SelectSort method; SendMessage needs a receiver unless told
            // otherwise.
            owner.SendMessage("SelectSort", sort);
        }
    }
}
