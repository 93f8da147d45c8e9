/*
 * Two string params and a chain integer, nested in OtherPlayerInfo as nakamapId.
 */
using UnityEngine;

namespace ProtocolStruct {
	public class NakamapInfo {
		public string param0;
		public string param1;
		public int chain;
	}
}
