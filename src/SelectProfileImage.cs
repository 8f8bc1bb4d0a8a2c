/*
 * Picker panel that rebuilds its grid of profile images on each Setup. It marks unowned images
 * locked and the chosen one selected, then reports the picked index through the stored callback.
 * Picking a locked image offers a trip to the shop instead.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SelectProfileImage : MonoBehaviour
{
    public ProfileImageItem imageItem;
    public TextMeshProUGUI titleText;
    public Transform root;
    string imageType;
    System.Action<string, int> thisCallBack;
    public void Setup(string type, List<Sprite> images, List<int> ownedItems, int selectedItem, System.Action<string, int> callBack)
    {
        gameObject.SetActive(true);
        titleText.text = type;
        imageType = type;
        thisCallBack = callBack;
        // Old items are cleared before new ones are added; Unity's Destroy removes them at the end
        // of the frame.
        ProfileImageItem[] items = root.GetComponentsInChildren<ProfileImageItem>();
        for (int i = 0; i < items.Length; i++)
        {
            Destroy(items[i].gameObject);
        }
        for (int i = 0; i < images.Count; i++)
        {
            ProfileImageItem item = Instantiate(imageItem, root);
            bool isLock = true;
            // An index found in ownedItems is not locked.
            if (ownedItems.Contains(i))
            {
                isLock = false;
            }
            item.Setup(images[i], i, isLock, OnItemClick);
            if (i == selectedItem)
            {
                item.Select();
            }
        }
    }
    void OnItemClick(ProfileImageItem item)
    {
        if (item.thisIsLock)
        {
            MainMenuManager.Instance.popup.Setup("This item is lock! \n Do you want to go shop?",
                () =>
                {
                    MainMenuManager.Instance.GoToPage("Shop");
                    Close();
                },
                null);
            return;
        }
        // Close already invokes the callback with an empty type and -1, so the caller first
        // receives that, then the chosen type and id.
        Close();
        thisCallBack.Invoke(imageType, item.thisId);
    }
    public void Close()
    {
        gameObject.SetActive(false);
        thisCallBack.Invoke("", -1);
    }
}
