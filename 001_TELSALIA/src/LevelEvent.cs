/// <summary>
/// One entry of a level's timeline: at distance time, a "door" (id -1) or a one-time special
/// (type names its item and distance-line peg, id is saved once caught).
/// </summary>
public class LevelEvent {
	public int time;
	public string type;
	public int id;

	public LevelEvent(int time, string type, int id) {
		this.time = time;
		this.type = type;
		this.id = id;
	}
}
