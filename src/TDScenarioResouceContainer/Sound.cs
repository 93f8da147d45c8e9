/*
 * Audio clip cache for scenario sound acts. Reserve picks one path per act, with music taking
 * precedence over se, and queues an AudioClip load keyed by the act's relativeId rather than by
 * the sound number. GetAudioClip looks clips up by that id and logs an error and returns null when
 * the id is absent. isProcessing is always false and Process does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TDScenarioResouceContainer {
	/// <summary>
	/// サウンド関連シナリオのリソース(サウンド単体)
	/// </summary>
	public class Sound : IContainer {
	
		Dictionary< string, AudioClip > _audioClipDict = new Dictionary<string, AudioClip>();
	
		#region IContainer
		
		public bool isProcessing { get { return false; } }

		public AudioClip GetAudioClip( string resourceId ) {
			
			AudioClip result;
			if( _audioClipDict.TryGetValue( resourceId, out result ) ) 
			{
				return result;
			}
			CommonDebug.LogError("KeyNotFound:"+resourceId);
			return null;
		}

		public void Reserve( TDScenarioElement.IAct act, MultipleAssetLoader loader, TDScenarioResource resource )
		{
			TDScenarioElement.Act_Sound sound = act as TDScenarioElement.Act_Sound;
			string path = null;
			// When music is present, se is ignored even if the music number is empty; an empty or
			// null number means no load.
			if (sound.music != null) 
			{
				if (!string.IsNullOrEmpty(sound.music.number)) path = TDAssetName.GetSoundBGM(int.Parse(sound.music.number));
			} 
			else if (sound.se != null) 
			{
				if (!string.IsNullOrEmpty(sound.se.number)) path = TDAssetName.GetSoundSE(int.Parse(sound.se.number));
			}
			if ( path != null)
			{
				// Keying by relativeId means two acts that share an id write to the same entry,
				// and the callback that completes last wins.
				loader.LoadReserve(path , typeof(AudioClip) ,new MultipleAssetLoader.AssetHandlerArg(OnLoadComplete_AudioClip) ,sound.relativeId ,MultipleAssetLoader.ReserveMode.None);
			}
		}

		public void Process( TDScenarioResource resouce ) {
		}
		#endregion

		#region private methods
		private void OnLoadComplete_AudioClip(UnityEngine.Object asset , object data)
		{
			string resourceID = data as string;
			_audioClipDict[resourceID] =  asset as AudioClip;	
		}
		#endregion
	}
}
