/*
 * Holds a character index and an opponent name as public component fields.
 */
using UnityEngine;

public class ConfigureStats : MonoBehaviour {
	public int currentChar;
	public string currentOpponent;
}
