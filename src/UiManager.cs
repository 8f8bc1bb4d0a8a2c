/*
 * Generic singleton base that navigates between named UI pages. GoToPage pushes the current page
 * onto a stack and shows the new one, UI_Back pops it, and Escape triggers back. OpenPage hides
 * every page before showing one, so only one entry of uiPages is active at a time. The socket is
 * found lazily and cached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Project.Networking;
using UnityEngine;
using Newtonsoft.Json;
using SocketIO;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class UiManager<T> : Singleton<T> where T : MonoBehaviour
{
    private Stack<string> pagesStack = new Stack<string>();
    private string currentPage;

    private SocketIOComponent socketReference=null;
    public SocketIOComponent SocketReference
    {
        get
        {
            // The found NetworkClient is cached; the scene is searched again while the cached
            // reference is null.
            return socketReference = socketReference == null
                ? FindObjectOfType<NetworkClient>()
                : socketReference;
        }
    }
    public string lastPage
    {
        get { return pagesStack.Count > 0 ? pagesStack.Peek() : ""; }
    }


    [Sirenix.Serialization.OdinSerialize]
    public Dictionary<string, GameObject> uiPages;

    public Profile profile;
    public Profile oProfile;
    public Popup popup;

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            UI_Back();
        }
    }


    public void GoToPage(string pageName)
    {
        if (pageName == currentPage)
            return;
        print("requested to open page: " + pageName);
        // Asking for the page just below the current one counts as going back, so the stack does
        // not grow. Example: with stack [Home] and current Shop, GoToPage("Home") pops back to
        // Home.
        if (pagesStack.Count > 0 && pagesStack.Peek() == pageName)
        {
            UI_Back(false);
            return;
        }

        // The very first page has no predecessor, so nothing is pushed for it.
        if (!string.IsNullOrWhiteSpace(currentPage))
        {
            pagesStack.Push(currentPage);
        }

        currentPage = pageName;
        OpenPage(pageName);
    }
    

    public void UI_Back()
    {

        UI_Back(true);

    }

    public void UI_Back(bool checkLoading)
    {
        // Escape does nothing on "Loading", but GoToPage's back path passes false and bypasses
        // this check.
        if (checkLoading && currentPage == "Loading")
            return;
        // if the popup is open, close it instead of changing the current page
        if (popup.gameObject.activeSelf)
        {
            popup.CloseButtonClick();
            return;
        }

        print("back");

        if (pagesStack.Count > 0)
        {
            currentPage = pagesStack.Pop();
            OpenPage(currentPage);
        }
        else
        {
            print("we are on the home page");
        }
    }

    void OpenPage(string pageName)
    {
        foreach (KeyValuePair<string, GameObject> item in uiPages)
        {
            if (item.Value.activeSelf)
                item.Value.SetActive(false);
        }

        // An unknown name leaves every page hidden and only logs.
        if (uiPages.ContainsKey(pageName))
        {
            uiPages[pageName].SetActive(true);
        }
        else
        {
            Debug.Log("page not found: " + pageName);
        }
    }
    
}
