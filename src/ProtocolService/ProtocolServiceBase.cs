/*
 * Base for the protocol calls. Each subclass supplies the id, the entry-point path and its request
 * and response objects; this class adds shared settings and result fields. GetUniqueID joins four
 * hex fields built from the id, the clock, Unity run time and a random number.
 */
using System;
using UnityEngine;

namespace ProtocolService {
	public abstract class ProtocolServiceBase {
		public long userId;
		public ProtocolResultCode resultCode;
		public string errorMessage;

		public bool isShowIndicator = true;
		public bool isUseDefaultResultErrorHandler = true;
		public bool isUseDefaultStatusErrorHandler = true;
		public GameObject messageReceiver = null;
		public string onClosedStatusErrorDialog = null;
		public string uniqueId = string.Empty;

		/// <summary>
		/// プロトコルID
		/// </summary>
		public abstract ProtocolId protocolId {
			get;
		}

		/// <summary>
		/// エントリーポイントURL
		/// </summary>
		public abstract string url {
			get;
		}

		/// <summary>
		/// 各プロトコルの引数オブジェクト
		/// </summary>
		public abstract object requestObject {
			get;
		}

		/// <summary>
		/// 各プロトコルの返却値オブジェクト
		/// </summary>
	 	public abstract object responseObject {
			get;
			set;
		}

		public string GetUniqueID(){
			System.Random ran = new System.Random ();
			DateTime date = new DateTime (1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
			double sec = (DateTime.UtcNow - date).TotalSeconds;
			const double max = Int32.MaxValue;
			const double min = Int32.MinValue;
			// The clock counts from eight hours after the Unix epoch. Adding Int32.MinValue
			// subtracts 2^31 until the value fits an Int32, so Convert.ToInt32 below cannot
			// overflow; for example, 2,200,000,000 becomes 52,516,352.
			if (sec >= max) { 
				while (sec >= max) {
					sec = min + sec;
				}
			}
			if (sec <= min) {
				while (sec <= min) {
					sec = max + sec;
				}
			}
			// Unity run time in microseconds, folded the same way. For example, a Time.time of
			// 3000 gives 3e9, which becomes 852,516,352.
			float unityT = Time.time * 1000 * 1000; 
			const float unityMax = Int32.MaxValue;
			const float unityMin = Int32.MinValue;
			if (unityT >= unityMax) { 
				while (unityT >= unityMax) {
					unityT = unityMin + unityT;
				}
			}
			if (unityT <= unityMin) {
				while (unityT <= unityMin) {
					unityT = unityMax + unityT;
				}
			}
			// For an id of 42 and the two values above, this gives 002A-3215600-32D05E00- plus up
			// to eight random hex digits. Only the id is zero-padded to four digits.
			string uni = string.Format ("{0:X4}", Convert.ToInt32 (protocolId)) + "-" + 
				string.Format ("{0:X}", Convert.ToInt32 (sec)) + "-" + 
				string.Format ("{0:X}", Convert.ToInt32 (unityT)) + "-" + 
				string.Format ("{0:X}", ran.Next (1000000000));
			return uni;
		}
	}
}
