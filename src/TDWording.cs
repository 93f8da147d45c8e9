using System.Collections.Generic;

/// <summary>
/// TDWording
/// ワード系
/// </summary>
public class TDWording
{
		/// <summary>
		/// Gets the affiliation.
		/// </summary>
		/// <returns>The affiliation.</returns>
		/// <param name="affiliation">Affiliation.</param>
		public static string GetAffiliation( TDAffiliationCode affiliation )
		{
				// The code is padded to four digits: code 7 gives "KeyWord_Affiliation_0007".
				return Localization.instance.Get(string.Format("KeyWord_Affiliation_{0:D4}",(int)affiliation));
		}

		/// <summary>
		/// Gets the affiliation full.
		/// </summary>
		/// <returns>The affiliation full.</returns>
		/// <param name="affiliation">Affiliation.</param>
		public static string GetAffiliationFull( TDAffiliationCode affiliation )
		{
				return Localization.instance.Get(string.Format("KeyWord_AffiliationFull_{0:D4}",(int)affiliation));
		}

		/// <summary>
		/// Gets the affiliation leader name.
		/// </summary>
		/// <returns>The affiliation leader name.</returns>
		/// <param name="affiliation">Affiliation .</param>
		public static string GetAffiliationLeader( TDAffiliationCode affiliation )
		{
				return Localization.instance.Get(string.Format("KeyWord_AffiliationLeader_{0:D4}",(int)affiliation));
		}

		/// <summary>
		/// Gets the affiliation actrees name.
		/// </summary>
		/// <returns>The affiliation actrees name.</returns>
		/// <param name="affiliation">Affiliation.</param>
		public static string GetAffiliationActress( TDAffiliationCode affiliation )
		{
				return Localization.instance.Get(string.Format("KeyWord_AffiliationActress_{0:D4}",(int)affiliation));
		}
                
		/// <summary>
		/// Gets the grade.
		/// </summary>
		/// <returns>The grade.</returns>
		/// <param name="grade">Grade.</param>
		public static string GetGrade( int grade )
		{
				// A literal "0" plus three digits: grade 5 gives "KeyWord_Grade_0005". Grades
				// above 999 give a longer key.
				return Localization.instance.Get(string.Format("KeyWord_Grade_0{0:D3}",grade));
		}

		/// <summary>
		/// Gets the grade short.
		/// </summary>
		/// <returns>The grade short.</returns>
		/// <param name="grade">Grade.</param>
		public static string GetGradeShort( int grade )
		{
				// The short form uses a "1" prefix: grade 5 gives "KeyWord_Grade_1005".
				return Localization.instance.Get(string.Format("KeyWord_Grade_1{0:D3}",grade));
		}

		/// <summary>
		/// Gets the shop lv.
		/// </summary>
		/// <returns>The shop lv.</returns>
		/// <param name="shoplv">Shoplv.</param>
		public static string GetShopLv( int shoplv )
		{
				return Localization.instance.Get(string.Format("KeyWord_ShopLv_0{0:D3}",shoplv));
		}

		/// <summary>
		/// Gets the split grade.
		/// </summary>
		/// <returns>The split grade.</returns>
		/// <param name="grade">Grade.</param>
		public static string[] GetSplitGrade( int grade )
		{
				List<string> gradeArray = new List<string> ();

				// Four-digit key with no prefix digit, so grade 5 reads "KeyWord_Grade_0005", the
				// same key GetGrade builds.
				string grades = Localization.instance.Get(string.Format("KeyWord_Grade_{0:D4}",grade));
				string headers = Localization.instance.Get("KeyWord_Headers");
				// "KeyWord_Headers" holds a comma-separated list of header strings.
				string[] heads = headers.Split(',');

				foreach (string head in heads) {
						// Each header found in the grade text becomes its own element and is
						// removed from the text. Whatever is left, with commas stripped, is always
						// added last, so the array is never empty.
						if (grades.Contains(head)) {
								gradeArray.Add (head);
								grades = grades.Replace (head, string.Empty);
						}
				}

				gradeArray.Add (grades.Replace (",", string.Empty));

				return gradeArray.ToArray ();
		}

		/// <summary>
		/// Gets the tweet message.
		/// </summary>
		/// <returns>The tweet message.</returns>
		/// <param name="affiliation">Affiliation.</param>
		/// <param name="userCode">User code.</param>
		public static string GetTweetMessage( TDAffiliationCode affiliation, string userCode )
		{
				//@JSONデータ取得
				string baseText = string.Empty;
				LanguageMap baseData = LanguageMap.GetLanguage (TDLanguageCategory.Bonus, 1);
				if (baseData != null) {
						baseText = baseData.text;
				}
				
				// The base text takes {0} as the full affiliation name and {1} as the user code.
				// If the entry is missing, the base is empty and so is the result.
				string tweetText = string.Format (baseText, GetAffiliationFull (affiliation), userCode);

				return tweetText;

		}

		public static string GetTwitterChainMessage( TDAffiliationCode affiliation, string userCode )
		{
				//@JSONデータ取得
				string baseText = string.Empty;
				LanguageMap baseData = LanguageMap.GetLanguage (TDLanguageCategory.Bonus, 0);
				if (baseData != null) {
						// Entry 0 and a blank line are added in front only when that entry exists.
						baseText += baseData.text + "\n\n";
				}

				baseText += GetTweetMessage (affiliation, userCode);

				return baseText;
		}
}
