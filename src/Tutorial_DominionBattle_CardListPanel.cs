/// <summary>
/// The tutorial battle's scrolling hand list: the same panel as the game's DominionCardListPanel.
/// </summary>
public class Tutorial_DominionBattle_CardListPanel : DominionCardListPanel
{
}
