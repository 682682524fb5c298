/*
 * Launches a cash pickup leftward at 20 and upward at 8. Each update pulls it down by 0.15, damps
 * its falling speed by 5% and spins it. Once x passes -600 it reports itself uncaught and is
 * pooled.
 */
using UnityEngine;

public class PricklyCash : BasicSimpleEntity {

    float vR;

    public override void update() {
        base.update();

        vY -= 0.15f;
        if (vY < 0) {
            vY *= 0.95f;
        }

        transform.Rotate(new Vector3(0, 0, vR));

        if (x < -600) {
            MissionMaster2.Call("PricklyNotCaught");
            pup.Pool();
        }
    }

    public override void OnInstantiate() {
        base.OnInstantiate();

        vX = -20;
        vY = +8;
        vR = Random.Range(-1, -3);

        colIdentity = "cashbag";
    }

    public void dieForNothing() {
        Puppet.instantiate("MainCharEffects/ExplosionSmall", transform.position + new Vector3(0, 0, -30)
            ).GetComponent<Explosion>().init2(1f);
        GetDestroyed();
    }

    public void GetDestroyed() {
        pup.Pool();
    }
}
