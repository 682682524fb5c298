/*
 * Runs a character state in which the character rolls inside a ball. Enemies it hits are captured
 * as victims placed in rings inside a spinning container, and physical particles that touch its
 * collider stick to it. OnStart builds a two-level hierarchy: honeyPotParent follows the
 * character's position and carries the squash scale, while its child honeyPot copies the
 * character's rotation so captured objects spin with it. The first OnLand starts the quit timer
 * and the per-step speed gain. OnFinish undoes the state, grants the remaining speed, throws out
 * all captured objects and destroys the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class MainCharStateHoneyPot : MainCharState
{
  /// <summary>
  /// Serves as the delay before the state quits after first landing and as the divisor in
  /// AddSpeedOverTime, so the whole duration adds stickyBallHorizontal to generalSpeed in total.
  /// </summary>
  private int		powerUpDuration					= 320;
  /// <summary>
  /// Spin in degrees per 60 Hz frame; the int overload of Random.Range gives 2 to 4, and OnLand
  /// later blends it toward the rolling speed.
  /// </summary>
  private float		vR;
  private int		numEnemiesInCollection;
  private FakeCollider	circ;
  private Transform	honeyPot;
  private Transform	honeyPotParent;
  /// <summary>
  /// Steps of speed gain not yet applied; OnFinish grants whatever is left at once.
  /// </summary>
  private int		onIncreaseSpdTimeLeft;
  private bool		firstTimeHitGround;
  private bool		tweening;
  private bool		beginCheckParticles;
  private bool		finishing;
  private GameObject	honeyReal;
  private List<EnemyVictim>	allEnemies;
  private List<PhysicalParticle>	allParticles;
  private AudioObject		aud						= null;

  public override void OnStart()
  {
    MissionMaster2.Call("startSpecial");
    MissionMaster2.Call("inHunnyPotter");
    AudioController.Play("BB3_SFX_HoneyPot_Activate");
    allEnemies                                  = new List<EnemyVictim>();
    allParticles                                = new List<PhysicalParticle>();
    myChar.maybeTooMuchCurrency                 = true;
    honeyReal					= myChar.transform.FindChild("HoneyReal").gameObject;
    honeyReal.gameObject.SetActive(true);
    vR							= UnityEngine.Random.Range(2, 5);
    finishing						= false;
    circ                				= myChar.GetComponent<FakeCollider>();
    base.OnStart();
    onIncreaseSpdTimeLeft       			= powerUpDuration;
    myChar.inNormalState                        = false;
    myChar.inHoneyPot                           = true;
    myChar.maybeTooMuchCurrency                 = true;
    firstTimeHitGround          			= false;
    myChar.playAnim("honey", true);

  // The character becomes a child of honeyPotParent, which takes the character's old parent, so
  // destroying honeyPotParent later requires unparenting the character first.
  honeyPot                    			= new GameObject().transform;
    honeyPotParent              			= new GameObject().transform;
    honeyPotParent.parent       			= myChar.transform.parent;
    honeyPot.parent             			= honeyPotParent;
    honeyPotParent.transform.position           	= myChar.transform.position;
    myChar.transform.parent     			= honeyPotParent;
    pup.SetUpdate(update, "honeyUpdate", UpdatePhase.Late, -6000000);
    GameMaster.caller.Listen("nextDoor",myChar.QuitSpecial);
    numEnemiesInCollection                      = 0;
    myChar.groundHeightMod                      = -25;
    // Called with zero victims only for its side effect on circ.radius: ring 5, splitter 0 gives
    // 10 + 5*19 = 105.
    getPositionInCollection();
    myChar.vY									= Mathf.Max(myChar.vY, 32);

    GameHelper.instance.spawnParticles(myChar, "enemies/02_particles/HoneyPotPart");
    GameObject honeyPart = Puppet.instantiate("enemies/02_particles/honeyPartGummy", myChar.transform.position);
    EnemyVictim honeyPartEv = honeyPart.GetComponent<EnemyVictim>();
    honeyPartEv.Start2(false, false, false, false);

    tweening					= false;
    beginCheckParticles				= false;
    // Particle capture in update, and the per-frame vY decrease, stay off until this delay fires.
    pup.WaitToDo(delegate()
    {
      beginCheckParticles			= true;
    }, 10);

    if (SaveObject.Get<Progress>().timeAttackOpen)
      myChar.ReceiveTimeAttack(Vector3.zero);
  }

  private void update()
  { 
    // Dividing by 0.016666 makes vR a per-60 Hz-frame amount at any frame rate; the negative z
    // angle turns it clockwise.
    myChar.transform.Rotate(new Vector3(0, 0, -(vR * Time.smoothDeltaTime / 0.016666f)));      
    honeyPotParent.position = myChar.transform.position;
    honeyPot.rotation       = myChar.transform.rotation;   
    myChar.transform.localPosition = Vector3.zero;

    if (!beginCheckParticles)
      return;

    // Scale is set to 1 during capture so reparented particles get local positions without the
    // bounce squash, then restored.
    Vector3       originalScale   = honeyPotParent.localScale;
    honeyPotParent.localScale     = new Vector3(1, 1, 1);
    // Counts down so the index stays valid if the list shrinks during the loop.
    for (int i = PhysicalParticle.allParticles.Count; i-- > 0;)
    {
      PhysicalParticle part = PhysicalParticle.allParticles[i];
      if (circ.TouchesPoint(part.transform.position))
      {
        part.enabled                = false;
        part.transform.parent       = honeyPot;        
        part.transform.Translate(0f, 0f, -1f);
      }
    }
    honeyPotParent.localScale = originalScale;
    // Only runs once capture is active.
    myChar.vY--;
  }

  public override void OnClick()
  { }

  public override bool IsAnimOk(string anim)
  {
    return (anim == "honey");
  }

  private void OnIncreaseSpd()
  {
    // Each fixed step adds stickyBallHorizontal / powerUpDuration to generalSpeed.
    AddSpeedOverTime(1);
    onIncreaseSpdTimeLeft--;
  }

  public override void receiveVerticalBoost(float boost, float minBounce = 18, bool isBigBoost = false, bool forceBoost = false, float bounceAbsorb = 0)
  { 
    // Small vertical boosts are ignored. Big or forced ones are halved while the ball is active
    // and pass at full strength once finishing is set in OnFinish.
    if (isBigBoost || forceBoost)
    {
      if (!finishing)
        boost                           *= 0.5f;
      base.receiveVerticalBoost(boost, minBounce, isBigBoost, forceBoost, bounceAbsorb);
    }
  }

  public override void receiveHorizontalBoost(float horizontalBoost, float strugglHelpPercent = 0.5f, bool forceBoost = false)
  {
    // Boosts of 5 or less are dropped unless forced.
    if (horizontalBoost > 5f || forceBoost)
      base.receiveHorizontalBoost(horizontalBoost, strugglHelpPercent, forceBoost);
  }

  public override void OnCollideWithEnemy(BasicEnemy enem, string colIdentity, bool victimProxy = false)
  {
    if (enem.specialEffect == SpecialEnemyType.police ||
	enem.specialEffect == SpecialEnemyType.cash ||
       	enem.specialEffect == SpecialEnemyType.airCash ||
	enem.specialEffect == SpecialEnemyType.explosive ||
	enem.specialEffect == SpecialEnemyType.airExplosive)
      ;// don't capture cops
    else
      AddToCollection(enem);
    // Every enemy is smashed. Cash and explosive types switch to a new special; all others, police
    // included, pay out cashToGive.
    enem.getSmashed();
    if (enem.specialEffect == SpecialEnemyType.cash ||
	enem.specialEffect == SpecialEnemyType.airCash ||
	enem.specialEffect == SpecialEnemyType.explosive ||
	enem.specialEffect == SpecialEnemyType.airExplosive)
      // need to open new state
      myChar.EnterSpecial(enem);
    else
      myChar.receiveGolds(enem.cashToGive, null);
  }

  /// <summary>
  /// Builds a victim object for an enemy, from its own prefab or a ground or flying default, and
  /// adds it to allEnemies and the ball.
  /// </summary>
  public void AddToCollection(BasicEnemy enem)
  {
    if (enem.isSpecial && !enem.isPolice)
      return;
    Transform victim;
    if (enem.victimPrefab)
      victim  = Puppet.instantiate(enem.victimPrefab).transform;
    else if (enem.isGroundEnemy)
      victim  = Puppet.instantiate("enemies/03_victims/VictimGroundEnemy").transform;
    else
      victim  = Puppet.instantiate("enemies/03_victims/VictimFlyingEnemy").transform;
    EnemyVictim ev      = victim.GetComponent<EnemyVictim>();
    Vector3     oScale  = honeyPotParent.localScale;
    honeyPotParent.localScale   = new Vector3(1, 1, 1);
    int i               = allEnemies.Count;
    while (i-->0)
      allEnemies[i].transform.position *= 0.998f;
    allEnemies.Add(ev);
    victim.parent           = honeyPot;
    // numEnemiesInCollection is still the old count here, so the n-th victim gets slot n; the
    // increment follows.
    victim.localPosition    = getPositionInCollection();
    victim.rotation         = Quaternion.Euler(0, 0, (float)UnityEngine.Random.Range(0, 360));
    ev.StartInBall(enem);
    numEnemiesInCollection  += 1;
    // Shadow grows by 0.05 per victim, for example 10 victims give 2.1.
    myChar.shadow.updateScale(1.6f + numEnemiesInCollection * 0.05f);
    honeyPotParent.localScale = oScale;
  }

  /// <summary>
  /// Adopts an existing victim object without adding it to allEnemies; SendEverythingFlying still
  /// finds it, because it searches honeyPot's children.
  /// </summary>
  public void AddToCollection(EnemyVictim enem)
  {
    Transform victim        = enem.transform;
    Vector3     oScale      = honeyPotParent.localScale;
    honeyPotParent.localScale   = new Vector3(1, 1, 1);
    EnemyVictim[] vs = honeyPot.GetComponentsInChildren<EnemyVictim>();
    int i = vs.Length;
    while (i-->0)
      vs[i].transform.position *= 0.998f;
    victim.parent           = honeyPot;
    victim.localPosition    = getPositionInCollection();
    victim.rotation         = Quaternion.Euler(0, 0, (float)UnityEngine.Random.Range(0, 360));
    victim.GetComponent<EnemyVictim>().StartInBall();
    numEnemiesInCollection  += 1;
    myChar.shadow.updateScale(1.6f + numEnemiesInCollection * 0.05f);
    honeyPotParent.localScale = oScale;
  }

  /// <summary>
  /// Maps the current count to a slot and also sets circ.radius. Starting at ring 5, it subtracts i
  /// while splitter &gt;= 2i+1. For n=0: ring 5, angle 360 degrees, distance 30+2*25 = 80, radius
  /// 105. For n=11: ring 6, splitter 6, angle (1+1.2)*360 = 792 degrees, distance 105, radius
  /// 137.8.
  /// </summary>
  private Vector3 getPositionInCollection()
  {
    int maxLayer = 5;
    float splitter = numEnemiesInCollection;
    int i = maxLayer;
    while (splitter - i >= i + 1)
    {
      splitter  -= i;
      i++;
    }
    circ.radius                 = 10 + i * 19 + splitter * 2.3f;
    float   angle                 = (splitter / i + i * 0.2f) * 2 * Mathf.PI * Mathf.Rad2Deg;
    Vector2 target                = new Vector2(0, 30 + (i - 3) * 25);
    target                        = rotateVector(target, angle);
    return (Vector3)target;
  }
  /// <summary>
  /// Standard 2D rotation by an angle in degrees, counterclockwise for positive values.
  /// </summary>
  private Vector2 rotateVector(Vector2 v, float angle)
  {
    float   sinus = Mathf.Sin(angle * Mathf.Deg2Rad);
    float   cosinus = Mathf.Cos(angle * Mathf.Deg2Rad);
    float   oldX                = v.x;
    float   oldY                = v.y;
    v.x                         = (cosinus * oldX) - (sinus * oldY);
    v.y                         = (sinus * oldX) + (cosinus * oldY);
    return v;
  }

  public override void OnLand()
  {
    // The duration counts from first landing, not from OnStart. Before the quit, the camera
    // focuses 3 ticks early and releases 17 later.
    if (!firstTimeHitGround)
    {
      aud     = AudioController.Play("BB3_SFX_HoneyPot_Rolling");
      pup.WaitToDo(myChar.QuitSpecial, powerUpDuration, "specialEffect");
      pup.WaitToDo(() =>
      {
	myChar.FocusOnBurrito(1, 0.2f);
	pup.WaitToDo(() =>
	{
	  myChar.UnFocusOnBurrito();
	}, 17);
      }, powerUpDuration - 3, "specialEffect2");
      pup.SetUpdate(OnIncreaseSpd, "IncreaseSpd", UpdatePhase.Fixed);
      firstTimeHitGround        = true;
    }
    // Keeps a quarter of the speed as an upward bounce, for example vY -40 becomes 10.
    myChar.vY					= Mathf.Abs(myChar.vY * 0.25f);

    float   perimeter           = 2 * Mathf.PI * circ.radius;
    float   angularSpeed        = myChar.generalSpeed;
    // Degrees the ball would turn while travelling generalSpeed along its perimeter; vR then moves
    // toward it, for example vR 3 and RPM 20 give (27+20)*0.093 ≈ 4.37.
    float   RPMspeed            = (angularSpeed / perimeter) * 360;
    vR                          = (vR * 9 + RPMspeed) * 0.093f;
    float vYFixed = Mathf.Min(myChar.vY, 4);
    // A squash needs vY > 10, and at that point vYFixed is 4, so the squash is 1.08 wide by 1/1.08
    // tall, tweened back to 1 with an overshoot ease.
    if (!tweening && myChar.vY > 10)
    {
      float scaleBounus		= 1 + vYFixed * 0.02f;
      honeyPotParent.localScale = new Vector3(scaleBounus, 1f / scaleBounus, 1);
      tweening  = true;
      pup.Tween("bounceHoneyPot", honeyPotParent.DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack, 6));
    }
    pup.WaitToDo(delegate()
    {
      tweening  = false;
    }, 5, "noTween");
  }

  public override void OnFinish()
  {
    base.OnFinish();
    MissionMaster2.Call("specialFinished");
    MissionMaster2.Call("outHunnyPotter");
    honeyReal.gameObject.SetActive(false);
    // Unparented before honeyPotParent is destroyed at the end, so the character is not destroyed
    // with it.
    myChar.transform.parent               = null;
    myChar.transform.localScale           = new Vector3(1, 1, 1);
    GameMaster.caller.CancelListen("nextDoor",myChar.QuitSpecial);
    pup.SetUpdate(null, "honeyUpdate");
    pup.SetUpdate(null, "IncreaseSpd");
    myChar.inHoneyPot                     = false;
    myChar.fallStomping                   = false;
    myChar.hurted				= false;
    myChar.inHoneyPot                     = false;
    myChar.transform.rotation             = new Quaternion();
    finishing					= true;
    myChar.maybeTooMuchCurrency           = false;

    myChar.midExplosion();
    myChar.ZoomTo(0.7f, 0.55f, 1.2f, Ease.OutQuad, -1);
    // finishing was set just above, so this boost is not halved if it routes through this state.
    myChar.receiveVerticalBoost(GummyStats.stickyBallVertical, UnityEngine.Random.Range(34, 37), true, true);
    if (aud != null)
      aud.Stop();
    SendEverythingFlying();
    // Pending timers are cancelled because OnFinish can also come from the nextDoor listener,
    // before they fire.
    pup.CancelWaitToDo("specialEffect2");
    pup.CancelWaitToDo("specialEffect");
    // Grants the unused steps at once. If the state ends before first landing, all powerUpDuration
    // steps remain and the full amount is added.
    AddSpeedOverTime(onIncreaseSpdTimeLeft);
    myChar.receiveHorizontalBoost(GummyStats.stickyBallHorizontal * 0.15f, 0.25f, true);
    UnityEngine.Object.Destroy(honeyPotParent.gameObject);
  }

  private void AddSpeedOverTime(int nbFrame)
  {
    myChar.generalSpeed         += GummyStats.stickyBallHorizontal * nbFrame / powerUpDuration;
  }

  private void SendEverythingFlying()
  {
    AudioController.Play("BB3_SFX_HoneyPot_Explosion");
    // Victims are unparented before SendFlying so they outlive the Destroy of honeyPotParent.
    EnemyVictim[] evs = honeyPot.GetComponentsInChildren<EnemyVictim>();
    int i = evs.Length;
    while (i-- > 0)
    {
      evs[i].transform.parent = null;
      evs[i].SendFlying();
    }
    PhysicalParticle[] particles    = honeyPot.GetComponentsInChildren<PhysicalParticle>();
    i = particles.Length;
    while (i-->0)
    {
      particles[i].Restart();
      particles[i].enabled          = true;
      // Ejected particles move forward at the game speed plus up to 149 extra, with the
      // character's vertical speed plus -50 to 49 jitter.
      particles[i].vX               = GameHelper.instance.generalSpeed + UnityEngine.Random.Range(0, 150);
      particles[i].vY               = MainChar.instance.vY + UnityEngine.Random.Range(-50, 50);
    }
    pup.WaitToDo(() => MissionMaster2.Call("explodePotter"), 22);
    pup.WaitToDo(() => MissionMaster2.Call("explodePotterFinish"), 200);
  }

  public override void OnDoor()
  {
    MissionMaster2.Call("doorReached");
    // A forced boost that carries the character through the door, using a fraction of the barrel
    // values.
    myChar.receiveVerticalBoost(GummyStats.barrelVertical * 0.22f, UnityEngine.Random.Range(22, 25), false, true);
    myChar.receiveHorizontalBoost(GummyStats.barrelHorizontal * 0.33f, 0.5f, true);
    base.OnDoor();
  }
}
