/*
 * Home page button handlers: a news notice, navigation to the shop, showing the loading page
 * before loading MyClub, and an exit confirmation that quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomePage : MonoBehaviour
{
	public void OnNewsClick()
	{
		DropDownMessage.Instance.AddMassage("There is no new news!", "", null);
	}

	public void GoToShop()
	{
		MainMenuManager.Instance.GoToPage("Shop");
	}

	public void GoToMyClub()
	{
		MainMenuManager.Instance.GoToPage("Loading");
		SceneManager.LoadScene("MyClub");
	}

	public void Exit()
	{
		MainMenuManager.Instance.popup.Setup(
			"Do you want to exit game?",
			() => Application.Quit()
		);
	}
}
