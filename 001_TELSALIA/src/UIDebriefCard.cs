/// <summary>
/// A bonus card of the debrief (pickpocket, double money, new game); shown and hidden as a page.
/// </summary>
public class UIDebriefCard : UIPage {
}
