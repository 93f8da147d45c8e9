/// <summary>
/// Maps each LibrarySortType value to display text for the card library's sort controls. SortName
/// gives the single-line text used by sort list entries. SortButtonName gives the matching text
/// with a "\n" inserted so it wraps onto two lines on a button, and its max-level entries use a
/// shorter "MAXLV" prefix. Both switches cover the same thirteen values and return string.Empty for
/// any other value, so an unlisted or newly added enum member shows a blank label instead of
/// throwing.
/// </summary>
public static class LibrarySortTypeExt
{
    public static string SortName(this LibrarySortType type)
    {
        switch( type )
        {
        case LibrarySortType.CardId:
            return "卡片ID順";

        case LibrarySortType.CreatedTimeDesc:
            return "最近收藏圖鑑順序";

        case LibrarySortType.CreatedTimeAsc:
            return "曾經收藏圖鑑順序";

        case LibrarySortType.RarityDesc:
            return "稀有度最高順序";

        case LibrarySortType.RarityAsc:
            return "稀有度最低順序";

        case LibrarySortType.CostDesc:
            return "COST最高順序";

        case LibrarySortType.CostAsc:
            return "COST最低順序";

        case LibrarySortType.MaxLvDesc:
            return "MAX等級最高順序";

        case LibrarySortType.MaxLvAsc:
            return "MAX等級最低順序";

        case LibrarySortType.AttackDesc:
            return "攻擊力最高順序";

        case LibrarySortType.AttackAsc:
            return "攻擊力最低順序";

        case LibrarySortType.HitPointDesc:
            return "HP最高順序";

        case LibrarySortType.HitPointAsc:
            return "HP最低順序";
        }
        // Reached only for values not matched above, including integers cast to the enum that have
        // no named member.
        return string.Empty;
    }

    public static string SortButtonName(this LibrarySortType type)
    {
        // Case order and coverage mirror SortName; when adding a sort type, update both so every
        // entry has both texts.
        switch (type)
        {
        case LibrarySortType.CardId:
            return "卡片ID順";

        case LibrarySortType.CreatedTimeDesc:
            return "最近收藏圖鑑\n順序";

        case LibrarySortType.CreatedTimeAsc:
            return "曾經收藏圖鑑\n順序";

        case LibrarySortType.RarityDesc:
            return "稀有度\n最高順序";

        case LibrarySortType.RarityAsc:
            return "稀有度\n最低順序";

        case LibrarySortType.CostDesc:
            return "COST\n最高順序";

        case LibrarySortType.CostAsc:
            return "COST\n最低順序";

        case LibrarySortType.MaxLvDesc:
            return "MAXLV\n最高順序";

        case LibrarySortType.MaxLvAsc:
            return "MAXLV\n最低順序";

        case LibrarySortType.AttackDesc:
            return "攻擊力\n最高順序";

        case LibrarySortType.AttackAsc:
            return "攻擊力\n最低順序";

        case LibrarySortType.HitPointDesc:
            return "HP\n最高順序";

        case LibrarySortType.HitPointAsc:
            return "HP\n最低順序";
        }
        return string.Empty;
    }
}
