namespace TDScenarioResouceContainer {
	/// <summary>
	/// シナリオのリソース置き場 for one act type (Bg, Char, Sound). TDScenarioResource.CoLoad hands
	/// it every act of that type to reserve its assets, then has it process them one container at a
	/// time, waiting while it is processing.
	/// </summary>
	public interface IContainer {
		bool isProcessing { get; }

		void Reserve( TDScenarioElement.IAct act, MultipleAssetLoader loader, TDScenarioResource resource );

		void Process( TDScenarioResource resouce );
	}
}
