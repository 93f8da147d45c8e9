/// <summary>
/// TDGrade.
/// ＴＤマスタグレード.
/// </summary>
public class TDGrade
{
    /// <summary>
    /// グレードID.
    /// </summary>
    public enum ClassId
    {
         None = 0    // なし.
        ,D    = 1    // D.
        ,C    = 2    // C.
        ,B    = 3    // B.
        ,A    = 4    // A.
        ,S    = 5    // S.
    }

    /// <summary>
    /// クラスを得ます.
    /// </summary>
    /// <returns></returns>
    /// <param name="gradeId">グレードID.</param>
    public static ClassId GetClassId(int gradeId)
    {
    	// Every four grade ids map to one class: ids 1-4 give D, 5-8 give C, up to 17-20 giving S.
    	// Id 0 also gives D through integer division, and ids above 20 cast to values outside the
    	// named members.
    	return (TDGrade.ClassId)(1 + (gradeId - 1) / 4);
    }
}
