/*
 * At start, loads the MainMenu scene through SceneManagementManager with a callback that does
 * nothing.
 */
using Project.Utility;
using UnityEngine;

namespace Project.Managers
{
    public class ApplicationManager : Singleton<ApplicationManager>
    {
        public void Start()
        {
            SceneManagementManager.Instance.LoadLevel("MainMenu", (levelName) =>
            {
            }, false);
        }
    }
}
