using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Queued notices: each shows in the panel for showTime seconds, then its onShown runs and the next
/// follows. Only the child panel is hidden, so this object stays findable.
/// </summary>
public class DropDownMessage : Singleton<DropDownMessage>
{
    [SerializeField] GameObject panel;
    [SerializeField] TextMeshProUGUI messageText;
    [SerializeField] TextMeshProUGUI titleText;
    [SerializeField] float showTime = 2f;

    class Message
    {
        public string text, title;
        public Action onShown;
    }

    readonly Queue<Message> messages = new Queue<Message>();
    bool showing;

    public void AddMassage(string message, string title = "", Action onShown = null)
    {
        messages.Enqueue(new Message { text = message, title = title, onShown = onShown });
        ShowNext();
    }

    void OnEnable()
    {
        ShowNext();
    }

    void OnDisable()
    {
        // Disabling stops the coroutine; the message it was showing stays queued and shows again.
        showing = false;
    }

    void ShowNext()
    {
        if (showing || messages.Count == 0 || !gameObject.activeInHierarchy)
            return;
        showing = true;
        StartCoroutine(ShowMessages());
    }

    IEnumerator ShowMessages()
    {
        while (messages.Count > 0)
        {
            Message message = messages.Peek();
            messageText.text = message.text;
            titleText.text = message.title;
            panel.SetActive(true);
            yield return new WaitForSeconds(showTime);
            panel.SetActive(false);
            messages.Dequeue();
            message.onShown?.Invoke();
        }
        showing = false;
    }
}
