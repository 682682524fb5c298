/*
 * Base for scrolling level pickups: once x drops under 200, Touched runs once and records the id
 * in saved progress; below -500 the item pools itself.
 */
using UnityEngine;

public class LevelEventItem : Base
{
	private bool hasBeenTouched;
	
	public float strength;

	public int id;
	
	private void Update()
	{
		if(x < 200 && !hasBeenTouched){
			hasBeenTouched = true;
			Touched();
		}
		if(x < -500)
		{
			pup.Pool();
		}
	}
	
	protected virtual void Touched(){
		SaveObject.Get<Progress>().listOfCaughtSpecials.Add(id);
	}
	
}
