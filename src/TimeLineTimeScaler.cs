/*
 * Sets the global time scale, for example from a timeline signal.
 */
using UnityEngine;

public class TimeLineTimeScaler : MonoBehaviour
{

   public void SetTimeScale(float timeScale)
   {
      Time.timeScale = timeScale;
   }
}
