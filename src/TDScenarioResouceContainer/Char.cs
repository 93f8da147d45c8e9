/*
 * Character atlas cache. Reserve queues a UIAtlas load for each character act that has an image
 * number, keyed by that number string, and OnLoadCompleteAtlas stores the result. GetAtlas returns
 * null for a number that was never loaded.
 */
using System.Collections.Generic;
using UnityEngine;

using TDScenarioElement;

namespace TDScenarioResouceContainer {
	public class Char : IContainer {
	
		private Dictionary<string, UIAtlas> _atlasDict = new Dictionary<string, UIAtlas>();


		#region IContainer member
		public bool isProcessing { get; private set; }

		public UIAtlas GetAtlas( string characterNo )
		{
			UIAtlas result;
			_atlasDict.TryGetValue( characterNo, out result );
			return result;
		}

		public void Reserve( IAct act, MultipleAssetLoader loader, TDScenarioResource resource )
		{
			Act_Character charaAct = act as Act_Character;
			if( charaAct.image != null && charaAct.image.number != null ) {
				// int.Parse throws on a non-numeric number before anything is queued.
				var path = TDAssetName.GetCharacterAtlas(int.Parse(charaAct.image.number));
				loader.LoadReserve(path, typeof(UIAtlas), new MultipleAssetLoader.AssetHandlerArg(OnLoadCompleteAtlas),  charaAct.image.number, MultipleAssetLoader.ReserveMode.None);
			}
		}

		public void Process( TDScenarioResource resouce ) 
		{
			isProcessing = false;
		}
		#endregion
		#region
		private void OnLoadCompleteAtlas( UnityEngine.Object asset , object data)
		{
			string resourceID = data as string;
			// Unlike the background cache, a null or wrong-typed asset is still stored here, as a
			// null entry under its key.
			_atlasDict[resourceID] =  asset as UIAtlas;
		}
		#endregion
	}
}
