/*
 * Stats for the current run. Setting killMoney reports the difference from the old value to the
 * "money" mission counter, then shows the new total on the HUD.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;


public class PlayerStatsJB
{
	public int cashThisRun;
	private long _killMoney;

	public bool doubleMoney;
	public bool hadGummyAd;
	public List<SpecialEvent> specialEvents = new List<SpecialEvent>();

	public long killMoney {
		get {
			return _killMoney;
		}
		set {
			float change = value-_killMoney;
			MissionMaster2.Increment("money",change);
			_killMoney = value;
			UI.Get<tk2dTextMesh>("hud_cashThisRun").text = UI.spacify(value);
		}
	}
}
