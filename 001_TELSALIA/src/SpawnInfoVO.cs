/// <summary>
/// Basic spawn table of one level section: gap range between spawns (in spawnDistance units),
/// chance of a second gummy alongside, police chance range, and weights of ground, low and high
/// flying gummies.
/// </summary>
public class SpawnInfoVO {
	public int step;
	public float minGap, maxGap, pairChance, policeMin, policeMax;
	public float[] probs;

	public SpawnInfoVO(int step, float minGap, float maxGap, float pairChance, float policeMin, float policeMax, float[] probs) {
		this.step = step;
		this.minGap = minGap;
		this.maxGap = maxGap;
		this.pairChance = pairChance;
		this.policeMin = policeMin;
		this.policeMax = policeMax;
		this.probs = probs;
	}
}
