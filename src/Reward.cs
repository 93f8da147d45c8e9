/// <summary>
/// One reward of an area in the area master (AreaMap.rewards), also kept by TDQuestManager. It has
/// the fields of a stage reward from the server, so it extends ProtocolStruct.stageRewards; callers
/// name it without the ProtocolStruct prefix, so it lives in the global namespace.
/// </summary>
public class Reward : ProtocolStruct.stageRewards {
}
