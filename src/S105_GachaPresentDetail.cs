/*
 * Fills the gacha detail popup from the assigned gacha info and resets its scroll bar. One frame
 * later it also resets the draggable panel's position and clip area. The footer cannot scroll
 * while the popup is open, and the close tap lets it scroll again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S105_GachaPresentDetail : MonoBehaviour
{
    public GameObject gachaFooter;
    [SerializeField]
    Animation gachaPresentDetail;

    [SerializeField]
    UILabel comment;
    [SerializeField]
    UILabel title;

    [SerializeField]
    private UIDraggablePanel presentDetailDragPanel;

    [SerializeField]
    private UIScrollBar scrollBer;

    private S105_GachaInfo _info;

    public S105_GachaInfo info
	{
		get
		{
			return _info;
		}
		set
		{
			if (_info != value)
			{
				_info = value;
				// A null info maps to GachaType.NONE, so gachaType can be read even when no info
				// is set.
				_gachaType = _info != null ? _info.type : GachaType.NONE;
			}
		}
	}

    /// <summary>
    /// NGUI clip range: centre (-10, 0), size 800 by 420.
    /// </summary>
    private Vector4 range = new Vector4(-10, 0, 800, 420);

    private GachaType _gachaType = GachaType.NONE;

    public GachaType gachaType
    {
        get
        {
            return _gachaType;
        }
    }

    public void OnEnable()
    {
        StartCoroutine(OnEnableProc());
        scrollBer.scrollValue = 0f;
        // info must be assigned before this object is enabled, since its comment and title are
        // read here.
        comment.text = info.comment;
        title.text = info.title;
        gachaFooter.GetComponent<S105_GachaFooter>().scrollEnable = false;
    }


    private IEnumerator OnEnableProc()
    {
        yield return null;
        presentDetailDragPanel.transform.localPosition = Vector3.zero;
        presentDetailDragPanel.panel.clipRange = range;
    }

    public void OnTapClose()
    {
        gachaFooter.GetComponent<S105_GachaFooter>().scrollEnable = true;
    }
}
