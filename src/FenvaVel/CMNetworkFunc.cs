/*
 * Holds one protocol's page URL, optional JavaScript function name and parameter names, and flags
 * whether any parameter names were given.
 */
using UnityEngine;

namespace FenvaVel
{
	public struct CMNetworkFunc
	{
		public bool bUseJS;
		public bool bUseParams;
		public string URLName;
		public string FuncName;
		public string[] ParamNames;

		public CMNetworkFunc(bool bUse, string urlName, string funcName, string[] param_names = null)
		{
			bUseJS = bUse;
			URLName = urlName;
			FuncName = funcName;
			ParamNames = param_names;
			bUseParams = ( null != ParamNames ); 
		}
	}

} // namespace
