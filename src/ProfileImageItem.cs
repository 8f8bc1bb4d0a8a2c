/*
 * Setup fills the picture, lock icon and id and clears the selection mark; Select only turns that
 * mark on, so only another Setup clears it again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One picture in SelectProfileImage; the click is handed to the list, locked or not.
/// </summary>
public class ProfileImageItem : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] GameObject lockIcon;
    [SerializeField] GameObject select;
    [SerializeField] Button button;

    public bool thisIsLock { get; private set; }
    public int thisId { get; private set; }

    public void Setup(Sprite sprite, int id, bool isLock, Action<ProfileImageItem> onClick)
    {
        image.sprite = sprite;
        thisId = id;
        thisIsLock = isLock;
        lockIcon.SetActive(isLock);
        select.SetActive(false);
        // Without this, calling Setup again on the same item would leave the earlier onClick
        // firing as well.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => onClick(this));
    }

    public void Select()
    {
        select.SetActive(true);
    }
}
