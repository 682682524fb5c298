/*
 * Draws a horizontal distance meter. Each DistancePeg pairs a distance with a transform, and its x
 * position is that distance as a fraction of totalDistance, laid out between the left and right
 * border pegs. InitializeSession destroys the old pegs and registers UpdateChar to run during
 * Play. It then builds either a time-attack layout (best score plus the character) or a layout of
 * the current level's events up to the next door. The character peg moves every update, and
 * whenever totalDistance changes, UpdateAllPegs re-places every peg against the new scale.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;


public class DistanceLine : MonoBehaviour {

	/// <summary>
	/// x is the left peg's local x and y is the right peg's, read in Awake; every placement depends
	/// on them being set first.
	/// </summary>
	Vector2 borders;

	public float totalDistance;
	List<DistancePeg> pegs = new List<DistancePeg>();
	DistancePeg charPeg;
	bool isTimeAttack;
	
	void Awake(){
		
		borders.x = transform.FindChild("leftPeg").transform.localPosition.x;
		borders.y = transform.FindChild("rightPeg").transform.localPosition.x;
		
	}

	
	private void placePercent( Transform item, float percent ){
		Vector3 pos = item.localPosition;
		// Linear interpolation between the borders: with borders (-5, 5) and percent 0.3, x = -5 +
		// 0.3 * 10 = -2.
		pos.x = borders.x + percent * (borders.y - borders.x);
		pos.y = 0;
		item.localPosition = pos;
	}
	
	private float GetPercent(DistancePeg peg){		
		// Exceeds 1 when the peg lies past totalDistance; PlacePeg clamps only the upper end.
		return peg.myDistance/totalDistance;
	}

	public void PlacePeg(DistancePeg peg){
		placePercent(peg.trans, Mathf.Min( GetPercent(peg), 1 ) );
	}

	public void PlaceFBPeg(FacebookEntry entry){
		Transform item = ((GameObject)Instantiate(Resources.Load("PegHiDistanceFB"))).transform;
		item.parent = transform;
		Vector3 pp = item.localPosition;
		pp.z = -0.02f;
		item.localPosition = pp;
		// Scores are scaled by 100 into distance units. A peg beyond the line is first clamped to
		// the right end, then UpdateLength stretches the line and re-places every peg.
		DistancePeg newPeg = new DistancePeg(entry.scoreInt*100, item);
		pegs.Add(newPeg);
		PlacePeg(newPeg);
		item.GetComponentInChildren<FacebookEntryLink>().entry = entry;
		if(entry.scoreInt*100 > totalDistance){
			UpdateLength(entry.scoreInt*100);
		}
	}

	public void InitializeSession(){
		int count = pegs.Count;
		// Destroys each peg's object before the list is cleared at the Clear call.
		while(count-->0){
			Destroy(pegs[count].trans.gameObject);
		}

		PuppetMaster.SetUpdate( UpdateChar, "updateCharInLine", GameState.Play );
		pegs.Clear();
		
		if(SaveObject.Get<Progress>().timeAttackOpen){
			isTimeAttack = true;
			GetTotalLengthWithHiScores();
			charPeg = AddPeg(0, "character");
		} else {
			isTimeAttack = false;
			GetNextDoorWithBestDist();
			if(SaveObject.Get<Progress>().bestDistance>0){
				if(GameHelper.instance.riftLevel>0){
					// In a rift, the best-distance peg is shown only if the rift best exceeds the
					// cumulated best by more than 2000, and it is placed at that difference.
					if(SaveObject.Get<Progress>().bestDistanceRift - SaveObject.Get<Progress>().bestDistanceCumulated > 2000){
						AddPeg( SaveObject.Get<Progress>().bestDistanceRift - SaveObject.Get<Progress>().bestDistanceCumulated, "distance");
					}
				} else {
					AddPeg( (float)(SaveObject.Get<Progress>().bestDistance), "distance");
				}
			}

			charPeg = AddPeg(0, "character");
		}
		
	}
	void GetTotalLengthWithHiScores(){
		totalDistance = SaveObject.Get<Progress>().bestDistanceTA;
		// Keeps the line at least 100 long; the best-distance peg is added only when a real best
		// of 100 or more exists.
		if(totalDistance<100){
			totalDistance=100;
		} else {
			AddPeg( SaveObject.Get<Progress>().bestDistanceTA, "distance");
		}
	}
	void UpdateChar(){
		charPeg.myDistance = GameHelper.instance.distance;
		PlacePeg(charPeg);
		// In time attack the line grows with the character, so the character stays at the right
		// end while the other pegs slide left.
		if(isTimeAttack && charPeg.myDistance > totalDistance){
			UpdateLength(charPeg.myDistance);
		}
	}

	void UpdateLength( float myDistance ){
		totalDistance = myDistance;
		UpdateAllPegs();
	}
	public void GetNextDoorWithBestDist(){
		// get the index for the NEXT door
		int EventIndex = -1;
		float lastDoorDist = 0;
		float bestDist = SaveObject.Get<Progress>().bestDistance;
		if(bestDist==0 || GameHelper.instance.riftLevel > (int)SaveObject.Get<Progress>().rift){
			bestDist = 1;
		}
		float doorsSoFar = 0;
		// The loop continues while doorsSoFar <= numDoors, so it stops on door number numDoors+1;
		// with numDoors 2 it stops on the third door. If the events run out first, the last door
		// seen is used.
		while(SaveObject.Get<Progress>().numDoors>=doorsSoFar && ++EventIndex < GameHelper.instance.currentLevel.events.Count ){
			if(GameHelper.instance.currentLevel.events[EventIndex].type == "door"){
				doorsSoFar++;
				lastDoorDist = GameHelper.instance.currentLevel.events[EventIndex].time;
			}
		}

		// set the total to this door
		totalDistance = lastDoorDist;
		// go backwards from the next door until you reach your best distance. you know you can place pegs til there.
		while(EventIndex--> (int)0 ){
			if(GameHelper.instance.currentLevel.events[EventIndex].type == "door"){
				lastDoorDist = GameHelper.instance.currentLevel.events[EventIndex].time;
				if(lastDoorDist!=0){
					AddPeg( lastDoorDist,"door" );
					
				}			
			} else {
				AddPeg( GameHelper.instance.currentLevel.events[EventIndex].time, GameHelper.instance.currentLevel.events[EventIndex].type );
			}
		}
	}
	public void OnDoorSmashed(float dist){
		// code only runs if dist near enough to bestDistance :
		if(dist >= totalDistance-200){
			float stillFar = dist + 201;
			// by adding 200, I make sure that the next event (if its a peg) will be slightly after the door.

			// get to that next peg in the list. The method above (GetNextDoorWithBestDist) placed all the stuff correctly in here. I going to just dig up the next door and I will see everything else that comes before that door
			int EventIndex = -1;
			float newDoorDist = 0;
			// Stops at the first door at or beyond stillFar. Example: total 3000 and dist 2900
			// give stillFar 3101; a door at 5000 becomes newDoorDist, and events in (4000, 5000)
			// get pegs.
			while(newDoorDist < stillFar && ++EventIndex < GameHelper.instance.currentLevel.events.Count ){
				if(GameHelper.instance.currentLevel.events[EventIndex].type == "door"){

					newDoorDist = GameHelper.instance.currentLevel.events[EventIndex].time;

				}

			}
			AddPegsBetweenDists(totalDistance+1000, newDoorDist);
			// Marks the old end, which is the door just smashed, with a door peg.
			AddPeg(totalDistance, "door");
			
			// Animates totalDistance to the new door over 0.8 s, re-placing all pegs each step so
			// they slide left.
			PuppetMaster.Tween("changeMe", DOTween.To(()=> totalDistance, 
			           x=> totalDistance = x, 
			           newDoorDist, 
			           0.8f).SetEase(Ease.OutQuad).OnUpdate(UpdateAllPegs ), GameState.Play);
			// here the config has done its job - we have the right arrangement of pegs around the next door;
		}

	}
	void AddPegsBetweenDists( float first, float far ){
		int EventIndex = GameHelper.instance.currentLevel.events.Count;
		// Both bounds are strict and doors are excluded.
		while(EventIndex-->(int)0 ){
			if(	GameHelper.instance.currentLevel.events[EventIndex].time > first 
			    	&& GameHelper.instance.currentLevel.events[EventIndex].time < far
					&& GameHelper.instance.currentLevel.events[EventIndex].type != "door"){
					AddPeg( GameHelper.instance.currentLevel.events[EventIndex].time, GameHelper.instance.currentLevel.events[EventIndex].type );
			}
		}
	}
	void UpdateAllPegs(){
		int count = pegs.Count;
		while(count-->0){
			PlacePeg( pegs[count] );
		}
	}
	/// <summary>
	/// nature selects the prefab and z offset: door -0.01, distance -0.02, character and event pegs
	/// -0.03. Event pegs load "Peg"+nature, start with their "hide" renderer off, and listen for an
	/// event named after nature.
	/// </summary>
	DistancePeg AddPeg( float doorDist, string nature = "door"){
		
		Transform item = null;
		if(nature=="door"){
		 	item = ((GameObject)Instantiate(Resources.Load("Peg"))).transform;
			item.parent = transform;
			Vector3 pp = item.localPosition;
			pp.z = -0.01f;
			item.localPosition = pp;
		} else if(nature=="distance") {
			item = ((GameObject)Instantiate(Resources.Load("PegHiDistance"))).transform;
			item.parent = transform;
			Vector3 pp = item.localPosition;
			pp.z = -0.02f;
			item.localPosition = pp;
		} else if(nature=="character"){
			item = ((GameObject)Instantiate(Resources.Load("PegCharacter"))).transform;
			int charIndex = GameHelper.instance.currentChar;
			// Only indices 0 to 3 swap the sprite; any other value keeps the prefab's sprite.
			if(charIndex==0){
				item.FindChild("char").GetComponent<tk2dSprite>().SetSprite("ui_hud_distancemeter_burrito");
			} else if(charIndex==1){
				item.FindChild("char").GetComponent<tk2dSprite>().SetSprite("ui_hud_distancemeter_pineapple");
			} else if(charIndex==2){
				item.FindChild("char").GetComponent<tk2dSprite>().SetSprite("ui_hud_distancemeter_pollo");
			} else if(charIndex==3){
				item.FindChild("char").GetComponent<tk2dSprite>().SetSprite("ui_hud_distancemeter_beast");
			}
			item.parent = transform;
			Vector3 pp = item.localPosition;
			pp.z = -0.03f;
			item.localPosition = pp;
			
		} else {
			item = ((GameObject)Instantiate(Resources.Load("Peg"+nature))).transform;
			item.parent = transform;
			Vector3 pp = item.localPosition;
			pp.z = -0.03f;
			item.localPosition = pp;
			
			Transform pg = item;
			if(item.FindChild("hide").GetComponent<Renderer>()){
				item.FindChild("hide").GetComponent<Renderer>().enabled = false;
			}
			GameMaster.caller.Listen(nature, ()=>OnPegReached(pg, nature));
		}
		DistancePeg newPeg = new DistancePeg(doorDist, item);
		pegs.Add(newPeg);
		PlacePeg(newPeg);
		return newPeg;
	}
	void OnPegReached( Transform pg, string nature ){
		// The transform may already be destroyed by a new session; "RatingFlowBeginning" is
		// ignored.
		if(pg == null || nature == "RatingFlowBeginning"){
			return;
		}
		Transform hideMe = pg.FindChild("hide");
		if(hideMe.GetComponent<Renderer>()){
			hideMe.GetComponent<Renderer>().enabled = true;
		}
		// Spawns the star one unit nearer in z than the revealed mark.
		GameObject notifPuppet = Puppet.instantiate("ui/notificationStar", hideMe.position + new Vector3(0, 0, -1));
		notifPuppet.GetComponent<NotificationStar>().ListenToNaturesCall(nature);
	}
}

/// <summary>
/// Plain distance/transform pair; myDistance stays writable because UpdateChar moves the character
/// peg.
/// </summary>
public class DistancePeg{
	public float myDistance;
	public Transform trans;
	public DistancePeg( 	float myDistance,
	                   		Transform trans	){
		this.trans = trans;
		this.myDistance = myDistance;
	}
}
