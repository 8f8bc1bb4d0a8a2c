using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Shared helpers: short number labels, and pictures downloaded by address and cached per address.
/// </summary>
public static class Utility
{
    static readonly string[] units = { "", "K", "M", "B" };
    static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    static SpriteLoader loader;

    /// <summary>
    /// 999 stays "999", 1500 gives "1.5K", 2000000 gives "2M"; the one decimal is cut, not rounded,
    /// and left out when it is zero.
    /// </summary>
    public static string AbbrevateNumber(ulong number)
    {
        int unit = 0;
        ulong scale = 1;
        while (unit < units.Length - 1 && number / scale >= 1000)
        {
            scale *= 1000;
            unit++;
        }
        ulong tenth = number % scale * 10 / scale;
        return (number / scale) + (tenth > 0 ? "." + tenth : "") + units[unit];
    }

    /// <summary>
    /// With useCache a cached sprite is handed back at once; otherwise it is downloaded again.
    /// </summary>
    public static void SetSpriteByURL(string url, Action<string, Sprite> onLoaded, bool useCache = true)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            Debug.LogWarning("no picture address given");
            return;
        }
        Sprite sprite;
        if (useCache && sprites.TryGetValue(url, out sprite))
        {
            onLoaded?.Invoke(url, sprite);
            return;
        }
        if (loader == null)
        {
            loader = new GameObject("utilitySpriteLoader").AddComponent<SpriteLoader>();
            UnityEngine.Object.DontDestroyOnLoad(loader.gameObject);
        }
        loader.StartCoroutine(Download(url, onLoaded));
    }

    /// <summary>
    /// onLoaded runs only if the image still exists when the picture arrives.
    /// </summary>
    public static void SetImageSpriteByURL(Image image, string url, Action onLoaded = null)
    {
        SetSpriteByURL(url, (link, sprite) =>
        {
            if (image == null)
                return;
            image.sprite = sprite;
            onLoaded?.Invoke();
        });
    }

    static IEnumerator Download(string url, Action<string, Sprite> onLoaded)
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogWarning("could not load picture " + url + ": " + www.error);
                yield break;
            }
            Texture2D texture = DownloadHandlerTexture.GetContent(www);
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprites[url] = sprite;
            onLoaded?.Invoke(url, sprite);
        }
    }

    // Runs the downloads; made on first use and kept across scene loads.
    class SpriteLoader : MonoBehaviour
    {
    }
}
