using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// generic script to handle:
/// * a prefab with animated sprites, which is generated as needed
/// * a bit or T special pucks
/// describing a total value ( bar at 100%, e.g. power sandwich duration )
/// </summary>
public class PucksCollection : MonoBehaviour{
	public float total;
	float _val;
	public float valPerPuck;
	[NonSerialized] public int numPucks;
	public GameObject puckPrefab;
	public GameObject puckPrefab2;
	public Puck[] pucks;
	int lastLastPuck;
	bool special;
	public bool locked;
	public float numSpecialPucks;

	public Transform highest;
	public Transform lowest;
	public string align = "centeredVerticalUpDown";
	public float padding = 0.15f;

	void Awake(){
		populate();
		Transform wfMe = transform.FindChild("whiteFlashMe");
		if(wfMe){
			wfMe.GetComponent<Renderer>().enabled = false;
		}
	}
	public void populate(){

			

		GameMaster.caller.CancelListen("appearBombs", OnAppearBomb);
		GameMaster.caller.CancelListen("ThroughDoor", OnDisappearBomb);
		GameMaster.caller.Listen("appearBombs", OnAppearBomb);
		GameMaster.caller.Listen("ThroughDoor", OnDisappearBomb);
		// A fraction left over in total/valPerPuck stops the rebuild; pucks and numPucks keep
		// their old values.
		if(total/valPerPuck %1 >0){
			Debug.LogWarning("total must be dividable by number value per puck");
		} else {
			int oldNum = numPucks;
			numPucks = (int)(total/valPerPuck);
			
			if(oldNum!=numPucks){
				
				Puck[] oldPucks = (Puck[])pucks.Clone();
				pucks = new Puck[numPucks];
				int count;
				// Shrinking destroys the trailing pucks; after the first loop count equals
				// numPucks-1, so the increment copies indices 0..numPucks-1.
				if(numPucks<oldNum){ // if players powerups left during game, the coins will shrink. This function every time something pops in the new bar size.
					count = oldPucks.Length;
					while(count-->numPucks){
						oldPucks[count].destroy();
					}
					count++;
					while(count-->0){
						pucks[count] = oldPucks[count];
					}
				} else if(numPucks>oldNum){
					int prevNumPucks = numPucks;
					count = oldNum-1;
					// Growing keeps existing pucks and appends new ones; the last numSpecialPucks
					// slots use puckPrefab2.
					oldPucks.CopyTo(pucks,0);
					while(++count<prevNumPucks){
						GameObject pm;
						if(count >= prevNumPucks - numSpecialPucks){
							pm = (GameObject)Instantiate(puckPrefab2);
						} else {
							pm = (GameObject)Instantiate(puckPrefab);
						}
						
						Puck po = pm.GetComponent<Puck>();
						pucks[count] = po;
						po.total = valPerPuck;
						po.init();
					}
				}
				if(numPucks>0){
                    
					if(align=="centeredVerticalUpDown"){
						count = pucks.Length;
						// get size of pucks:
						float width = pucks[0].GetComponent<Renderer>().bounds.extents.y*2 + padding;
						float heightPerPuck = (highest.localPosition.y- lowest.localPosition.y) / (float)(numPucks);
						float pos = highest.localPosition.y;
						while(count--> 0){
							pucks[count].gameObject.transform.parent = gameObject.transform;
                            pucks[count].gameObject.transform.localPosition = new Vector3(highest.localPosition.x, pos, highest.localPosition.z);
							pucks[count].height = heightPerPuck;
							// Every puck but the last shows its line.
							pucks[count].showLine = (count != pucks.Length-1);
							pos -= heightPerPuck;
							// distribute space evenly between highest and lowest possible position
						}
					}
					else if(align=="centeredHorizontal"){
						count = pucks.Length;
						// get size of pucks:
						float width = pucks[0].GetComponent<Renderer>().bounds.extents.x*2 +padding;
						// Offsets start at half the row length so the row is centred; 3 pucks of
						// width 2 sit at 2, 0 and -2.
						float dist = (float)(count-1) * width*.5f;
						Vector3 position = new Vector3();
						while(count-->0){
							pucks[count].gameObject.transform.parent = gameObject.transform;
							pucks[count].gameObject.transform.localPosition = new Vector3(position.x + dist, position.y, position.z);
							dist -= width;
						}
					}
				}
			}
		}

	}
	void OnDisappearBomb(){
		int count = pucks.Length;
		while(count-->0){
			// The cast requires every puck to be a StompPuck; any other Puck throws here.
			StompPuck puck = (StompPuck)pucks[count];
			puck.OnDisappearBomb();
			
		}
		
	}
	void OnAppearBomb(){
		int count = pucks.Length;
		while(count-->0){
			StompPuck puck = (StompPuck)pucks[count];
			// Each puck waits twice its index, so bombs appear staggered.
			puck.OnAppearBomb(count * 2);
		}
	}
	public void setValSpecial( float val ){
		special = true;
		this.val = val;
		special = false;
	}
	public float val{
		get{
			return _val;
		}
		set{
			if(locked){
				return;
			}
			value = value > total ? total : value;
			value = value < 0 ? 0 : value;
			// longPose is the number of full pucks; with valPerPuck 10, a value of 35 gives 3 full
			// pucks and the fourth filled to 5.
			int longPose = (int)(value/valPerPuck);
			// At value == total, longPose equals Length, so it is clamped to the last puck, which
			// is not partly set because of the check below.
			int shortPose = longPose>=pucks.Length? pucks.Length-1: longPose;

			Puck pp = pucks[shortPose];
			if(value<total){
				pp.val = (value % valPerPuck);
			}
			shortPose = longPose;
			// Fills all pucks below longPose; when the value dropped, the loop below also zeroes
			// those above it, up to the highest reached before.
			if(longPose != lastLastPuck){
				while(shortPose-->0){
					pucks[shortPose].setVal(pp.total, special);
				}
				if(longPose < lastLastPuck){
					// make sure you have set all your slots to ZERO - incl. the one you are at right now because you just changed track so:
					shortPose = longPose;
					lastLastPuck++; // start one after the highest you reached
					while(++shortPose<lastLastPuck){
						if(pucks.Length>shortPose){
							pucks[shortPose].val = 0;
						}
					}
				}
				
			}
			
			lastLastPuck = (longPose >= pucks.Length) ? pucks.Length - 1 : longPose;
			_val = value;
		}
	}
	internal void AwesomeFeedback()
	{
		transform.DOPunchPosition( new Vector3(-30,0,0) , 0.3f, 10, 1 );
		tk2dSprite spr = transform.FindChild("whiteFlashMe").GetComponent<tk2dSprite>();
		spr.GetComponent<Renderer>().enabled = true;
		spr.color = new Color(1,1,1,1);
		spr.DOSpriteColor( new Color(1,1,1,0), 0.25f ).OnComplete(()=>{spr.GetComponent<Renderer>().enabled = false;});
	}

	void OnEnable(){
		transform.localPosition = new Vector3( 22, 10, 0 );
	}
}

public class Puck : MonoBehaviour{
	Vector3 zeroTransformPos;
	Vector3 zeroTransformScale;
	Vector3 fullTransformPos;
	Vector3 fullTransformScale;
	[NonSerialized] public float total;
	float _val;
	bool _full;
	bool full {
		get { return _full; }
		set { 
			_full = value; 
			if(name=="iTest"){
				Debug.Log(" set full " + value);
			}
		}
	}
	tk2dAnimatedSprite anim;
	int totalFrames;
	tk2dClippedSprite clip;
	tk2dSprite bg;
	bool special;
	// takes height of the complete bar and draws the bg
	public float height{
		set{
			if(bg == null){
				return;
			}
			// because we don't want to get the bounds at the current height, we start off by height one:
			Vector3 scale = bg.scale;
			scale.y = 1;
			bg.scale = scale;
			
			Bounds bounds = bg.GetComponent<Renderer>().bounds;
			Vector3 extents = bounds.extents;
			float imageHeight = extents.y*2;
			
			// now caluclate the height of the image the system wants to scale to. This is cool because we already have the sprite at the right width, so we only need to change the height to stretch it:
			scale.y = value / imageHeight;

			bg.scale = clip.scale = scale;
		}
	}
	public virtual void init(){
		DontDestroyOnLoad(gameObject);
		anim = GetComponent<tk2dAnimatedSprite>();
		if(anim){
			anim.SetFrame(0);
			totalFrames = anim.CurrentClip.frames.Length;
		} else {
			clip = GetComponentInChildren<tk2dClippedSprite>();
			bg = transform.FindChild("fillBehind").GetComponent<tk2dSprite>();

			clip.clipTopRight = new Vector2(1,0);
		}
	}
	public float val{
		get{
			return _val;
		}
		set{
            if (value == _val)
            {
                return;
            }
			value = value > total ? total : value;
			value = value < 0 ? 0 : value;
			_val = value;
			float perc = value/total;
			bool wasFull = full;
			// The 0.03 tolerance counts nearly full as full, so float rounding does not leave the
			// last puck unlit.
			full = ((value + 0.03f ) >= total);
			if(anim){
				anim.SetFrame( Mathf.CeilToInt((totalFrames-1)*perc) );
			} else {
				clip.clipTopRight = new Vector2(1,perc);
			}
			// showFull and unFull fire only on the change between not full and full, not on every
			// set.
			if(!wasFull && full){
                

                showFull(special);
				
			} else if(wasFull && !full){
                
                unFull();
			}
		}
	}
	public void destroy(){
		Destroy(gameObject);
	}
	protected virtual void showFull( bool instant ){}
	protected virtual void unFull(){}

	internal void setVal(float val, bool special)
	{
		this.special = special;
		this.val = val;
		this.special = false;
	}
	public bool showLine {
		set{
			GetComponent<Renderer>().enabled = value;
		}
	}
}
