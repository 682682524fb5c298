using System;

/// <summary>
/// A candy flying to its target in the menus; act runs on arrival.
/// </summary>
public class CurrencyCandy : Currency {
	public Action act;

	protected override void arrive() {
		if (act != null) act();
	}
}
