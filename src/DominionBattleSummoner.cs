/*
 * Controls one side's summoner object, which stays hidden until formation starts. Start subscribes
 * to the player's formation start and finish events, then deactivates the object; the events must
 * fire after Start for these handlers to run. On start it reactivates itself and plays the
 * summoner animation. When formation finishes it tweens 300 units along x over half a second: left
 * for Ally, right for Enemy. With None the target equals the current position.
 */
using UnityEngine;
using ProtocolService;
using ProtocolStruct;

public class DominionBattleSummoner : MonoBehaviour
{
	public enum Type
	{
		None,
		Ally,
		Enemy,
	}

	[SerializeField] private DominionBattlePlayer _player;
	[SerializeField] private DominionBattleGrid _grid;
	[SerializeField] private DominionBattleWinCounter _winCounter;
	public Type _summonerType = Type.None;
	
	public DominionBattleGrid grid 					{ get { return _grid; } }
	public DominionBattleWinCounter winCounter 		{ get { return _winCounter; } }
	public Type summonerType						{ get { return _summonerType; } }

	/// <summary>
	/// Set by IntializeResouce during the formation build, before the units are created.
	/// </summary>
	public long userId { get; private set; }
	public DominionBattleUnit[] units { get; private set; }
	public DominionBattleStageCard[] stageCards { get; private set; }
	
	
	// ------------------------
	//	unity message
	// ------------------------
	void Start()
	{
		_player.formation.onFormationFinishedEvent += OnFormationFinished;
		_player.formation.onStartFormationEvent += OnStartFormation;

		gameObject.SetActiveRecursively(false);
	}
	
	// ------------------------
	//	public
	// ------------------------
	public void IntializeResouce(long userId)
	{
		this.userId = userId;
	}
	
	public void OnStartFormation(DominionBattleFormationManager formation)
	{
		gameObject.SetActiveRecursively(true);
		animation.Play("Anim_Dominion_SummonerStart");
	}
	
	void OnFormationFinished(DominionBattleFormationManager formation)
	{
		Vector3 pos = transform.localPosition;
		switch (summonerType)
		{
		case Type.Ally:
			pos.x -= 300;
			break;
		case Type.Enemy:
			pos.x += 300;
			break;
		}
		
		TweenPosition.Begin(this.gameObject, 0.5f, pos);
	}
}
