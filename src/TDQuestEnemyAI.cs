/*
 * Stores an enemy's AI commands grouped by trigger string, keeping insertion order within each
 * trigger, with a Clone that copies every code and a Release that empties everything.
 */
using System.Collections.Generic;

public class TDQuestEnemyAI
{
	public string name;
	public Dictionary<string, List<TDQuestAICode>> codes;
	
	public TDQuestEnemyAI(string name)
	  {
		this.name = name;
		this.codes = new Dictionary<string, List<TDQuestAICode>>();
	  }
	
	public void AddCode(string trigger, TDQuestAICode code)
	{
		// An empty trigger is ignored, so its code is dropped; a trigger's list is created when
		// its first code arrives.
		if(trigger != string.Empty){
			List<TDQuestAICode> tempList = null;
			if(this.codes.ContainsKey(trigger)){
				tempList = this.codes[trigger];
			}else{
				tempList = new List<TDQuestAICode>();
				this.codes.Add(trigger,tempList);
			}
			if(tempList != null) tempList.Add(code);
			
		}
	}
	
	public TDQuestEnemyAI Clone(){
		TDQuestEnemyAI result = new TDQuestEnemyAI(this.name);
		foreach (KeyValuePair<string, List<TDQuestAICode>> pair in this.codes){
			List<TDQuestAICode> list = pair.Value;
			foreach(TDQuestAICode code in list){
				result.AddCode(pair.Key,code.Clone());
			}
		}
		return result;
	}
	
	public void Release(){
		foreach (KeyValuePair<string, List<TDQuestAICode>> pair in this.codes){
			List<TDQuestAICode> list = pair.Value;
			// Each list is emptied before the dictionary, so anyone still holding one of these
			// lists also sees it empty.
			list.Clear();
		}
		this.codes.Clear();
	}
}
