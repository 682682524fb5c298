/*
 * Chest pickup on a door: the first touch adds a NewChest special event and destroys the object.
 */
using UnityEngine;

public class ChestInDoor : MonoBehaviour {
	bool touchedAlready;
	public bool touchMe;

	void Touched() {
		if (touchedAlready) {
			return;
		}
		touchedAlready = true;
		GameMaster.playerStats.specialEvents.Add(SpecialEvent.NewChest);
		
		Destroy(gameObject);
	}

	void TouchedByChar() {
		Touched();
	}

}
