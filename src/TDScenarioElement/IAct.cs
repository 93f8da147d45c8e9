namespace TDScenarioElement {
	/// <summary>
	/// One act of a scenario step (&lt;background&gt;, &lt;character&gt;, &lt;text&gt;...), as read
	/// from the script.
	/// </summary>
	public interface IAct {
		/// アクトの種類.
		ActType actType { get; }

		/// The id that ties the act to its actor (Section_Step.GetActs filters by it); null when
		/// the act needs no such tie.
		string relativeId { get; }

		/// Fills the attributes the script left out from the step defaults of the definition.
		void Build( Section_Step_Def definition );
	}
}
