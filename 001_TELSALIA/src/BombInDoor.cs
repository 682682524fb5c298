/*
 * Handles a bomb set in a door: the first touch spawns a large explosion and clears nearby
 * sections, and a touch by the character also boosts it upward and forward unless it is in cotton
 * candy.
 */
using UnityEngine;

public class BombInDoor : MonoBehaviour
{
    /// <summary>
    /// Makes Touched run its effects only once, even if it is reached again before the object is
    /// destroyed.
    /// </summary>
    bool touchedAlready = false;
    public bool touchMe = false;
    void Touched()
    {
        if (touchedAlready)
            return;
        touchedAlready = true;
        CakePartManager.currentManager.touchChar = false;
        // The explosion is placed 30 units lower on z than the bomb, so it draws in front of it.
        Puppet.instantiate("MainCharEffects/ExplosionBig", transform.position + new Vector3(0, 0, -30f)).GetComponent<Explosion>().init2(1f);
        // Passes the bomb position and a 500 radius, so sections within that distance are checked.
        CakePartManager.currentManager.VerifyDistanceSections(transform.position, 500f, 1f);
        Destroy(this.gameObject);
        AudioController.Play("BB3_SFX_Bomb_Squash");
    }
    void TouchedByChar()
    {
        Touched();
        if (!MainChar.instance.inCottonCandy)
        {
            // Any downward speed is dropped first, so vY becomes at least 30: with vY -12 the
            // result is 30, and with vY 10 it is 40.
            MainChar.instance.vY = Mathf.Max(MainChar.instance.vY, 0) + 30;
            float savedSpeed = GameHelper.instance.generalSpeed;
            GameHelper.instance.generalSpeed += 30;
            // Caps the +30 boost at half of maxSpd but never slows a faster character: with maxSpd
            // 100 and speed 40, 70 becomes 50; with speed 60, 90 becomes 60.
            if (GameHelper.instance.generalSpeed > MainChar.instance.maxSpd * 0.5f)
            {
                GameHelper.instance.generalSpeed = Mathf.Max(savedSpeed, MainChar.instance.maxSpd * 0.5f);
            }
            MainChar.instance.EaseThroughCake();
        }
    }
}
