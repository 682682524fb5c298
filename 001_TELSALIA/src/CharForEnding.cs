/*
 * Places an ending character 550 units left of the main character and slides it, over one second,
 * to 300 × ind units right of it, then switches to the ground animation.
 */
using DG.Tweening;
using UnityEngine;

public class CharForEnding : MonoBehaviour
{
    private tk2dSpriteAnimator anim;

    private Puppet pup;

    public void InstantiateMe(int ind)
    {
        pup = GetComponent<Puppet>();
        anim = GetComponent<tk2dSpriteAnimator>();

        Vector3 pt = MainChar.instance.transform.position;
        // Example: ind 2 starts at x - 550 with z + 2 and ends at x + 600.
        pt.z += ind;
        pt.x -= 550;

        transform.position = pt;

        anim.Play("finishOnGroundSlide");

        pup.Tween("move", transform.DOMoveX(MainChar.instance.transform.position.x + 300 * ind, 1f).SetEase(Ease.OutQuad).OnComplete(()=>
        {
            anim.Play("finishOnGround");
        }));
    }
    
}
