/// <summary>
/// A coin shown flying out of the gold chest to its pop point; the chest pays the money itself.
/// </summary>
public class CurrencyForChest : Currency {
	protected override void arrive() {
	}
}
