/// <summary>
/// Milestones queued in GameMaster.playerStats.specialEvents during a run; Debrief handles them in
/// this order, one per pass.
/// </summary>
public enum SpecialEvent {
	UnlockPinata, UnlockPinata2, Ad,
	OpponentDefeated, FirstRealOpponentDefeated, Opponent2Defeated, Opponent3Defeated, Opponent4Defeated,
	FirstPogoHit, FirstBarrelHit, FirstCorruptedCopHit, FirstFlappyHit, FirstCactusHit, FirstDrillHit,
	Pineapple, CakeCarver, Pollo, ThirdDoorPassed, UnlockCopControl, UnlockLuckyGummy, UnlockStrength, UnlockLuck,
	RecipesUnlocked, GlitchUnlocked, TimeTravelUnlocked, RewardChest, RewardPinata, UnlockPepper, NewChest,
	NewRift, NewRift2, FinishedGame, RatingFlowBeginning, UnlockTimeAttack, RatingFlowBeginning2,
	UnlockCakeCarver, UnlockLuchadorSwap
}
