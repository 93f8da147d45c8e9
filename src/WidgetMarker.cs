using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// NGUI 保護の配下のウィジェットを無効にしない状態で
/// DrawCallを更新させない為にちらつきが発生する
/// それを防ぐ為に定期的に通知する
/// </summary>
public class WidgetMarker : MonoBehaviour
{

    /// <summary>
    /// Unity constructs MonoBehaviours itself; this constructor does nothing.
    /// </summary>
    public WidgetMarker()
    {

    }

    /// <summary>
    /// 定期的に、子の UIWidget へ unchanged の通知を発生させる。
    /// ちらつきを防ぐ為に使用される
    /// </summary>
    public void StartMarkeChildren()
    {
        StartCoroutine( "CoMarkAsChangeChildren" );
    }


    /// <summary>
    /// 子の UIWidget へ unchanged の通知を発生させる事を止める
    /// </summary>
    public void StopMarkeChildren()
    {
        StopCoroutine( "CoMarkAsChangeChildren" );
    }



    /// <summary>
    /// The child widget list is captured once at start; widgets added later are not marked. Repeats
    /// about every 0.03 s until stopped.
    /// </summary>
    private IEnumerator CoMarkAsChangeChildren()
    {
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        while ( true )
        {
            foreach ( UIWidget widget in widgets )
            {
                widget.MarkAsChanged();
            }
            yield return new WaitForSeconds( 0.03f );
        }
    }

};
