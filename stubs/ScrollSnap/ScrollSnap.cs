// Stand-in for the UI Extensions ScrollSnap: a paged scroll whose ChangePage sets the page and raises
// onPageChange (a swipe is a ChangePage from the host).
using System;

namespace UnityEngine.UI.Extensions
{
    public class ScrollSnap : MonoBehaviour
    {
        public event Action<int> onPageChange;
        public int CurrentPage { get; private set; }

        public void ChangePage(int page)
        {
            CurrentPage = page;
            onPageChange?.Invoke(page);
        }
    }
}
