/*
 * A tappable sort-list entry that labels itself from its sort type and reports that type to owner
 * as OnSelectSort.
 */
using UnityEngine;

public class S123_SortListContent : MonoBehaviour
{
    [SerializeField]
    public UILabel label;

    public GameObject owner;
    public LibrarySortType sortType;

    void Start()
    {
        this.label.text = sortType.SortName();
    }

    void OnTap()
    {
        if( owner != null )
        {
            owner.SendMessage( "OnSelectSort", sortType );
        }
    }
}
