/// <summary>
/// アセット情報扱.
/// </summary>
public class TDAssetInfo
{
    /// <summary>
    /// Copies the array into a new list, so later changes to the caller's array do not reach this
    /// object.
    /// </summary>
    public TDAssetInfo(string name, int ver, System.DateTime ftime, System.DateTime mtime, int level, int grade, int[] flags)
    {
        assetName = name;
        version = ver;
        fileTime = ftime;
        metaTime = mtime;
        levelCondition = level;
        gradeCondition = grade;
        includeListFlags = new System.Collections.Generic.List<int>(flags);
    }
    /// <summary>
    /// Keeps the given list itself, so the caller and this object share it; Clone goes through the
    /// array overload, which gives the copy its own list.
    /// </summary>
    public TDAssetInfo(string name, int ver, System.DateTime ftime, System.DateTime mtime, int level, int grade, System.Collections.Generic.List<int> flags)
    {
        assetName = name;
        version = ver;
        fileTime = ftime;
        metaTime = mtime;
        levelCondition = level;
        gradeCondition = grade;
        includeListFlags = flags;
    }

    public string assetName
    {
        get;
        private set;
    }
    public int version
    {
        get;
        private set;
    }
    public System.DateTime fileTime
    {
        get;
        private set;
    }
    public System.DateTime metaTime
    {
        get;
        private set;
    }
    public int levelCondition
    {
        get;
        private set;
    }
    public int gradeCondition
    {
        get;
        private set;
    }

    public System.Collections.Generic.List<int> includeListFlags
    {
        get;
        private set;
    }


    /// <summary>
    /// includeListFlags must be non-null here, since ToArray is called on it.
    /// </summary>
    public TDAssetInfo Clone()
    {
        return new TDAssetInfo(assetName, version, fileTime, metaTime, levelCondition, gradeCondition, includeListFlags.ToArray());
    }

    /// <summary>
    /// True only when listNo is inside the list and that entry is 1; a null list or an index past
    /// the end gives false. With flags [0,1], includeAt(1) is true and includeAt(2) is false.
    /// </summary>
    public bool includeAt(int listNo)
    {
        return includeListFlags != null && includeListFlags.Count > listNo ? includeListFlags[listNo] == 1 : false;
    }

    /// <summary>
    /// Finds the first flag equal to 1 and returns true only if it sits at the last index. [0,0,1]
    /// stops at pos 2, and 3 == 3 gives true. [1,0,1] stops at 0 and gives false. [0,0,0] ends at
    /// pos 3, and 4 != 3 gives false.
    /// </summary>
    public bool includeAtCompatibleListOnly()
    {
        if (includeListFlags != null && includeListFlags.Count > 0)
        {
            int pos = 0;
            for (; pos < includeListFlags.Count; pos++)
            {
                if (includeListFlags[pos] == 1)
                {
                    break;
                }
            }
            return (pos + 1) == includeListFlags.Count ? true : false;
        }
        return false;
    }

    /// <summary>
    /// Flags are joined with no separator, so [0,1,1] prints as 011.
    /// </summary>
    public override string ToString()
    {
        string flagStr = string.Empty;
        foreach (int f in includeListFlags)
        {
            flagStr += f.ToString();
        }
        return "TDAssetInfo[" + assetName + ", " + version.ToString() + ", " + fileTime.ToString() + ", " + metaTime.ToString() + ", " + levelCondition.ToString() + ", " + gradeCondition.ToString() + ", " + flagStr + "]";
    }

}
