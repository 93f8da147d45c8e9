/*
 * Background texture cache for a scenario. Reserve queues a load for each background act that
 * names an image number, and the loader callback stores the finished Texture2D under that number
 * string. GetTexture looks textures up by the same string. Process only clears isProcessing, so no
 * loading is started when the scenario begins.
 */
using System.Collections.Generic;

using UnityEngine;

using TDScenarioElement;

namespace TDScenarioResouceContainer {
	public class Bg : IContainer {
		private Dictionary<string, Texture2D> _textureDict = new Dictionary<string, Texture2D>();

		
		#region IContainer member
		public bool isProcessing { get; private set; }

		/// <summary>
		/// 指定した背景のテクスチャを取得する
		/// </summary>
		/// <param name="bgNo">取得対象背景の番号</param>
		public Texture2D GetTexture( string bgNo ) 
		{
			Texture2D result = null;
			return ( _textureDict.TryGetValue( bgNo, out result ) ) ? result : null;
		}

		public void Reserve( IAct act, MultipleAssetLoader loader, TDScenarioResource resource )
		{
			// act has to be an Act_Background; any other act makes bgAct null, and the next line
			// then throws.
			var bgAct = act as Act_Background;
			if ( bgAct.image != null && bgAct.image.number != null )
			{
				// The number is parsed to int for the asset path, but the unparsed string becomes
				// the key, so "001" and "1" load the same asset under different keys.
				string path = TDAssetName.GetBgTexture(int.Parse(bgAct.image.number));
				loader.LoadReserve(path, typeof(Texture2D), new MultipleAssetLoader.AssetHandlerArg(OnLoadComplete_Texture), bgAct.image.number,MultipleAssetLoader.ReserveMode.None);
			}
		}

		public void Process( TDScenarioResource resouce ) 
		{
			//シナリオ開始時はローディングさせない
			isProcessing=false;
		}
		#endregion

		#region private logic
		private void OnLoadComplete_Texture( UnityEngine.Object asset , object data)
		{
			// A null asset is skipped, which leaves its key absent, so GetTexture returns null for
			// it.
			if( asset != null ) {
				string resourceID = data as string;
				var tex = asset as Texture2D;
				tex.name = TDAssetName.GetBgTexture(int.Parse(resourceID));
				_textureDict[resourceID] =  asset as Texture2D;
			}
		}
		#endregion
	}
}
