/*
 * A singleton loading overlay: Open shows it with a message, and Close hides it after half a
 * second, starting the delay only while active because a coroutine cannot start on an inactive
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LoadingPanel : Singleton<LoadingPanel>
{
	public TextMeshProUGUI loadingText;
	public void Open(string txt = "Loading...")
	{
		this.gameObject.SetActive(true);
		loadingText.text = txt;
	}
	public void Close()
	{
		if (this.gameObject.activeInHierarchy)
		{
			StartCoroutine(CloseInvoke());
		}
	}

	IEnumerator CloseInvoke()
	{
		yield return new WaitForSeconds(0.5f);
		this.gameObject.SetActive(false);
	}
}
