/*
 * Holds the current level, opponent and character names with default values, plus the current
 * level's stats.
 */
using UnityEngine;

public class SessionStats : MonoBehaviour {
	public string currentLevel = "Gameplay";
	internal BasicLevel currentLevelStats;
	public string currentOpponent = "AnnouncerGummy";
	public string currentChar = "burritoBison";
	public bool overrideWithMe;
}
