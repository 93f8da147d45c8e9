/*
 * Binds api/OptionUpdateSettings, which sends every setting packed into one int and receives only
 * a status.
 */
using System;
using UnityEngine;

namespace ProtocolService
{
	public class OptionUpdateSettingsService : ProtocolServiceBase
	{
		public Request request = new Request ();
		public Response response = new Response ();

		public override ProtocolId protocolId {
			get { return ProtocolId.OptionUpdateSettings; }
		}
		
		public override string url {
			get { return "api/OptionUpdateSettings"; }
		}
		
		public override object requestObject {
			get { return request; }
		}
		
		public override object responseObject {
			get { return response; }
			set { response = value as Response; }
		}
		
		public class Request 
		{
			/// <summary>
			/// To send OptionSetting flags, OR them and cast to int. For example, both flags give 1
			/// | 2 = 3, and None gives 0.
			/// </summary>
			public int settings;
		}

		public class Response
		{
			public int status;
		}

		[Flags]
		public enum OptionSetting {
			None = 0,
			isNotNotifyRaidEscape = 1 << 0,
			isNotNotifyRaidRelief = 1 << 1,
		}
	}
}
