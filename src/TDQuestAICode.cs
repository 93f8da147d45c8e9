/*
 * Holds one AI command: the first constructor argument becomes the name and each remaining one an
 * argument with carriage returns and line feeds removed.
 */
using System;
using System.Collections.Generic;

public class TDQuestAICode
{
	public string name;
	public List<string> args;
	public bool isCompleteCode;
	
	public TDQuestAICode(params string[] args){
		this.name = args[0] as string;
		this.args = new List<string>();
		if(args.Length > 0){
			for(int i = 1; i < args.Length;i++){
				this.args.Add((args[i] as string).Replace("\r",string.Empty).Replace("\n",string.Empty));
			}
		}
		
	}
	public TDQuestAICode(TDQuestAICode origin){
		this.name = origin.name;
		this.args = new List<string>(origin.args);
	}
	
	/// <summary>
	/// The copy gets its own argument list, so editing it leaves the source's list unchanged.
	/// </summary>
	public TDQuestAICode Clone(){
		TDQuestAICode obj = new TDQuestAICode(this);
		return obj;
	}
	
}
