using UnityEngine;
using TMPro;

// this is in just one camera target(building)
public class MyClubCameraTarget : MonoBehaviour
{
    public int minDistance;
    public int maxDistance;
    // for text above
    public string title;

    //short click to open panel
    float currentTime;

    // which panel is opening when we click on this target
    public string panelTitle;
    
    /// <summary>
    /// Public so the camera can simulate a press. A release counts as a click only within 0.5 s of
    /// the press and while needToGoBack is true.
    /// </summary>
    public void OnMouseDown()
    {
        currentTime = Time.time;
    }

    public void OnMouseUp()
    {
        print("target selected");
        if ((Time.time - currentTime) < 0.5f && MyClubManager.Instance.needToGoBack)
        {
            MyClubManager.Instance.OnBuildingClick(this);
        }
    }
}
