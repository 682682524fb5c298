/// <summary>
/// What a gummy does when hit (BasicEnemy.specialEffect, set per prefab); none is a plain gummy.
/// </summary>
public enum SpecialEnemyType {
	none, pogo, barrel, flappy, drill, mole, goldenMole, infiniteStomp, stompGoal, honeyPot,
	airCash, cash, explosive, airExplosive, balloon, genie, glide, police, goodPolice,
	advertisement, candyWrapped, nyan, genieCard
}
