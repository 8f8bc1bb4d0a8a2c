/*
 * Shows the player's profile values in the header bar. Coin and energy move toward their targets a
 * step per frame in Update, and the news text scrolls left, jumping back once it has fully passed.
 * The first header to wake becomes Instance; a later one only logs a warning.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TopHeader : MonoBehaviour
{
    public GameData gameData;

    public TextMeshProUGUI nameText,coinText,gemText,energyText,healthText;
    public Image avatar;
    public TextMeshProUGUI newsText;

    [SerializeField] private float newsAnimationSpeed = .25f;
    [SerializeField] private GameObject testModeIcon;
    [SerializeField] private DivisionViewer divisionViewer;
    /// <summary>
    /// Each current value is what is on screen; Update moves it toward its target until they match.
    /// </summary>
    private ulong currentCoinValue;
    private ulong targetCoinValue;
    private int currentEnergyValue;
    private int targetEnergyValue;
    /// <summary>
    /// Measured once, on the first SetNewsText call while it is still zero.
    /// </summary>
    private float newParentWidth;
    private float offScreenNewsPoint;
    public static bool onTestServer;
    public static TopHeader Instance;

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogWarning("there are two instances of topHeader in the scene");
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        testModeIcon.SetActive(onTestServer);
    }

    public void SetData()
    {
        nameText.text = gameData.myProfile.teamName;
        gemText.text = gameData.myProfile.gem.ToString();
        healthText.text = gameData.myProfile.health.ToString();
        
        // The profile's avatar value is used as the key into the avatars collection.
        avatar.sprite = gameData.avatars[gameData.myProfile.avatar];
        SetNewsText();
        UpdateCoin();
        UpdateEnergy();
        divisionViewer.CalculateDivision(gameData);
    }

    /// <summary>
    /// Worked example: with a preferred width of 390 the text is given 400 units, and with a parent
    /// width of 600 the wrap point is -(400 + 600) = -1000.
    /// </summary>
    private void SetNewsText()
    {
        if (newParentWidth == 0f)
            newParentWidth = newsText.rectTransform.parent.GetComponent<RectTransform>().rect.width;

        newsText.text = gameData.botNewsText;
        var sizeDelta = newsText.rectTransform.sizeDelta;
        sizeDelta.x = newsText.preferredWidth + 10f;
        newsText.rectTransform.sizeDelta = sizeDelta;
        offScreenNewsPoint = (newsText.rectTransform.rect.width + newParentWidth) * -1;
    }


    public void UpdateCoin(bool fastUpdate = false)
    {
        print("updating the coins");
        targetCoinValue = gameData.myProfile.coin;
        // When the header is not active in the hierarchy, Update does not run, so the value is set
        // at once instead of animating. fastUpdate forces the same jump.
        if (!gameObject.activeInHierarchy || fastUpdate)
        {
            currentCoinValue = targetCoinValue;
            coinText.text = Utility.AbbrevateNumber(currentCoinValue);
        }
    }

    public void UpdateEnergy(bool fastUpdate = false)
    {
        targetEnergyValue = gameData.myProfile.energy;
        if (!gameObject.activeSelf || fastUpdate)
        {
            currentEnergyValue = targetEnergyValue;
            energyText.text = targetEnergyValue.ToString();
        }
    }

    private void Update()
    {
        if (GetAnimatedIntValue(ref currentCoinValue, targetCoinValue))
        {
            coinText.text = Utility.AbbrevateNumber(currentCoinValue);
        }

        if (GetAnimatedIntValue(ref currentEnergyValue, targetEnergyValue))
        {
            energyText.text = currentEnergyValue.ToString();
        }

        AnimateNews();
    }

    private void AnimateNews()
    {
        float translation = Time.deltaTime * newsAnimationSpeed;
        newsText.rectTransform.Translate(Vector3.left * translation);
        // Once the text has moved past the wrap point it restarts at x = 0.
        if (newsText.rectTransform.anchoredPosition.x < offScreenNewsPoint)
        {
            var position = newsText.rectTransform.anchoredPosition;
            position.x = 0f;
            newsText.rectTransform.anchoredPosition = position;
        }
    }

    /// <summary>
    /// The gap is computed as a positive difference in either direction because ulong cannot go
    /// negative. The method returns true when the value changed, or whenever it is zero, so a zero
    /// is rewritten every frame. Example: going from 0 to 2500 first adds 300.
    /// </summary>
    bool GetAnimatedIntValue(ref ulong value, ulong target)
    {
        ulong currentValue = value;
        if (target > value)
        {
            ulong diff = target - value;
            value += GetAmount(diff);
        }
        else if (target < value)
        {
            ulong diff = value - target;
            value -= GetAmount(diff);
        }

        return value != currentValue || value == 0;
    }

    /// <summary>
    /// Each step is smaller than the lower bound of its band, so the value never overshoots the
    /// target. Example: a gap of 15 takes steps of 3 until the gap is 10 or less, then steps of 1
    /// to land exactly.
    /// </summary>
    private ulong GetAmount(ulong diff)
    {
        if (diff > 10000000000)
        {
            return 7000000000;
        }

        if (diff > 1000000000)
        {
            return 700000000;
        }

        if (diff > 100000000)
        {
            return 70000000;
        }

        if (diff > 10000000)
        {
            return 7000000;
        }

        if (diff > 1000000)
        {
            return 700000;
        }

        if (diff > 100000)
        {
            return 70000;
        }

        if (diff > 10000)
        {
            return 7000;
        }

        if (diff > 1000)
        {
            return 300;
        }

        if (diff > 100)
        {
            return 30;
        }

        if (diff > 10)
        {
            return 3;
        }

        return 1;
    }
    
    /// <summary>
    /// Uses the same stepping scheme inline for int. Going up, a gap above 10000 steps by 7000;
    /// going down, 7000 is used only above 100000, and gaps from 1001 to 100000 step by 300.
    /// </summary>
    bool GetAnimatedIntValue(ref int value, int target)
    {
        int currentValue = value;
        if (target > value)
        {
            if (target - value > 10000)
            {
                value += 7000;
            }
            else if (target - value > 1000)
            {
                value += 300;
            }
            else if (target - value > 100)
            {
                value += 30;
            }
            else if (target - value > 10)
            {
                value += 3;
            }
            else
            {
                value += 1;
            }
        }
        else if (target < value)
        {
            if (value - target > 100000)
            {
                value -= 7000;
            }
            else if (value - target > 1000)
            {
                value -= 300;
            }
            else if (value - target > 100)
            {
                value -= 30;
            }
            else if (value - target > 10)

            {
                value -= 3;
            }
            else
            {
                value -= 1;
            }
        }

        return value != currentValue || value == 0;
    }


    public void GoToHomePage()
    {
        MainMenuManager.Instance.GoToPage("Home");
    }

    public void GoToProfile()
    {
        // The active scene decides which manager owns the profile page: "MainMenu" uses
        // MainMenuManager, any other scene uses MyClubManager.
        if(SceneManager.GetActiveScene().name == "MainMenu")
        {
            MainMenuManager.Instance.GoToPage("Profile");
            MainMenuManager.Instance.profile.Setup(MainMenuManager.Instance.profile.gameData.myProfile);
        }
        else
        {
            MyClubManager.Instance.GoToPage("Profile");
            MyClubManager.Instance.profile.Setup(MyClubManager.Instance.profile.gameData.myProfile);
        }
      
    }
    
    private void OnDestroy()
    {
        // Only the registered header clears Instance.
        if (Instance == this)
            Instance = null;
    }
}
