using System;
using System.Collections;
using Project.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Project.Managers
{
    /// <summary>
    /// Loads scenes asynchronously and reports each by name once loaded; it starts in scene 0 and is
    /// kept across loads, so a later copy of scene 0 gives way to it.
    /// </summary>
    public class SceneManagementManager : Singleton<SceneManagementManager>
    {
        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }

        public void LoadLevel(string levelName, Action<string> onLevelLoaded, bool additive)
        {
            LevelLoadingData data = new LevelLoadingData
            {
                ao = SceneManager.LoadSceneAsync(levelName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single),
                sceneName = levelName,
                onLevelLoaded = onLevelLoaded,
            };
            if (data.ao == null)
            {
                Debug.LogWarning("could not load scene " + levelName);
                return;
            }
            StartCoroutine(WaitForLevel(data));
        }

        IEnumerator WaitForLevel(LevelLoadingData data)
        {
            while (!data.ao.isDone)
                yield return null;
            data.onLevelLoaded?.Invoke(data.sceneName);
        }
    }
}
