/*
 * One carousel shirt: Setup sets its sprite and lock icon; Select and DeSelect toggle the
 * highlight that VSPage keeps on one shirt.
 */
using UnityEngine;
using UnityEngine.UI;

public class VSShirtItem : MonoBehaviour
{
    public Image image;
    public GameObject select;
    public GameObject lockIcon;

    public FadeEffect fadeEffect;
    public void Setup(Sprite sprite, bool itsLock)
    {
        image.sprite = sprite;
        lockIcon.SetActive(itsLock);
    }

    public void Select()
    {
        select.SetActive(true);
    }

    public void DeSelect()
    {
        select.SetActive(false);
    }
}
