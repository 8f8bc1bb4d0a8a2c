/*
 * Shows a title and a value in two Text fields, and activates its GameObject first so that a
 * hidden viewer appears when Init is called.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace peldaNix.SellCards
{
    public class KeyValueTextViewer : MonoBehaviour
    {
        [SerializeField]
        Text titleViewer = default;
        [SerializeField]
        Text valueViewer = default;

        public void Init(string title, string value)
        {
            this.gameObject.SetActive(true);
            titleViewer.text = title;
            valueViewer.text = value;
        }
    }
}
