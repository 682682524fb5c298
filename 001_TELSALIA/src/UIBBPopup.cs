/// <summary>
/// The debrief's unlock popup: a title, a card with its own title, a description and a large
/// icon, then shown as a page.
/// </summary>
public class UIBBPopup : UIPage {
	public I2.Loc.Localize titleText, cardTitleText, descText;
	public tk2dSprite iconSprite;

	/// <summary>
	/// Texts are localization terms, icon a sprite name. The last two are null at every call site.
	/// </summary>
	public void Show(string title, string cardTitle, string desc, string icon, object a = null, object b = null) {
		titleText.SetTerm(title);
		cardTitleText.SetTerm(cardTitle);
		descText.SetTerm(desc);
		iconSprite.SetSprite(icon);
		Show();
	}
}
