/*
 * Hides the summoner object at start and brings it back with its start animation when the
 * formation begins. When the formation finishes, it slides the summoner 300 units outward: allies
 * to the left, enemies to the right. It works through the formation events of the
 * inspector-assigned player.
 */
using System;
using UnityEngine;

public class Tutorial_DominionBattle_Summoner
    : MonoBehaviour
{

    #region Inspecter serializer
    [SerializeField] private Tutorial_DominionBattle_Player _player;
    [SerializeField] private Tutorial_DominionBattle_Grid _grid;
    [SerializeField] private DominionBattleWinCounter _winCounter;
    #endregion

    #region public enum
    public enum Type
    {
        None,
        Ally,
        Enemy,
    }

    /// <summary>
    /// Set in the inspector. With None, the summoner stays in place when the formation finishes.
    /// </summary>
    public Type _summonerType;
    #endregion

    #region properties
    public Tutorial_DominionBattle_Grid grid { get { return _grid; } }

    public DominionBattleWinCounter winCounter { get { return _winCounter; } }

    public Type summonerType
    {
        get { return _summonerType; }
    }
    public long userId { get; private set; }

    public DominionBattleUnit[] units { get; private set; }

    public DominionBattleStageCard[] stageCards { get; private set; }
    #endregion

    void Start()
    {
        // The handlers are attached before the object turns itself off, because OnStartFormation
        // is what turns it back on.
        _player.formation.onFormationFinishedEvent += OnFormationFinished;
        _player.formation.onStartFormationEvent += OnStartFormation;
        gameObject.SetActiveRecursively(false);
    }

    public void IntializeResouce(long userId)
    {
        this.userId = userId;
    }

    public void OnStartFormation(Tutorial_DominionBattle_FormationManager formation)
    {
        gameObject.SetActiveRecursively(true);
        // The object must carry a legacy Animation component with this clip name.
        animation.Play("Anim_Dominion_SummonerStart");
    }

    private void OnFormationFinished(Tutorial_DominionBattle_FormationManager formation)
    {
        Vector3 position = transform.localPosition;
        switch (summonerType)
        {
            case Type.Ally:
                // Example: an ally at local x 100 tweens to -200 over one second.
                position.x -= 300;
                break;

            case Type.Enemy:
                position.x += 300;
                break;
        }
        TweenPosition.Begin(gameObject, 1f, position);
    }
}
