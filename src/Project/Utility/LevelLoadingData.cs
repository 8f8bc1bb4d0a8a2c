/*
 * A serializable record of a scene load: the async operation, the scene name, and a callback that
 * takes a name.
 */
using System;
using UnityEngine;

namespace Project.Utility
{
    [Serializable]
    public class LevelLoadingData
    {
        public AsyncOperation ao;
        public string sceneName;
        public Action<string> onLevelLoaded;
    }
}
