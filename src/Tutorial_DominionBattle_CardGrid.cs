/// <summary>
/// The tutorial battle's hand of cards: the same grid as the game's DominionCardGrid.
/// </summary>
public class Tutorial_DominionBattle_CardGrid : DominionCardGrid
{
}
