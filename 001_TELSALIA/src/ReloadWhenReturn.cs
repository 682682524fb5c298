/*
 * Restarts the object after the app is paused, so its components' disable and enable handlers run
 * again.
 */
using UnityEngine;

public class ReloadWhenReturn : MonoBehaviour
{



    void OnApplicationPause(bool focusStatus)
    {
        // Unity passes true on pause.
        if (focusStatus)
        {
            gameObject.SetActive(false);

            // Reactivation waits for the scheduler.
            PuppetMaster.WaitToDo(()=>
            {
                gameObject.SetActive(true);
            }
            ,1, null, GameState.Player1, 0, UpdatePhase.Update);

           
        }

    }

}
