/*
 * Shows a rate prompt at most once per launch, on the first game over, from the second launch on
 * and only until the player answers yes or no. The launch count and the answered flag are stored
 * in PlayerPrefs, so they carry over between launches.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MonoBehaviour
{

    public GameObject RateUsPanel;
    public GameObject androidPopUp;
    public GameObject iosPopUp;
    public Text androidTitle;
    public Text androidBody;
    public Text androidYes;
    public Text androidNo;
    public Text androidLater;
    public Text iosTitle;
    public Text iosBody;
    public Text iosYes;
    public Text iosNo;
    public Text iosLater;

    public static RateUs instance;


    int openCount;
    int gameOverCount;

    private string androidUrl = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
    private string iosUrl = string.Empty;

    private void Awake()
    {
        instance = this;
    }

    // firstly start controls openedCount
    void Start()
    {
        gameOverCount = 0;
        // The stored count grows by one each launch, so the first launch sees 1 and gets no
        // prompt.
        openCount = PlayerPrefs.GetInt("gameOpenCount", 0);
        openCount++;
        PlayerPrefs.SetInt("gameOpenCount", openCount);
    }

    //if not rate until now controls gameover count to determine 
    public void GameOver()
    {
        gameOverCount++;
        // gameOverCount is not stored, so it starts from zero each launch.
        if (gameOverCount > 1)
        {
            //show only first gmeover event
            return;
        }

        //needs at least 2 game opens
        if (openCount >= 2 && PlayerPrefs.GetInt("isRate", 0) == 0)
        {
            // Texts are set in code each time, and only the Android popup is shown on every
            // platform.
            androidTitle.text = "Like this game?";
            androidBody.text = "Please rate us to support future updates!";
            androidLater.text = "LATER";
            androidNo.text = "NO";
            androidYes.text = "YES";
            androidPopUp.SetActive(true);
            RateUsPanel.SetActive(true);
        }
    }

    //answers (-1 no,0 later, 1 yes)
    public void OnRatePopUpClose(int result)
    {
        // Every popup is hidden whatever the answer.
        RateUsPanel.SetActive(false);
        androidPopUp.SetActive(false);
        iosPopUp.SetActive(false);

        switch (result)
        {
            //no
            case -1:
                // Both no and yes set isRate so the prompt never returns, while later leaves it so
                // a later launch can ask again.
                PlayerPrefs.SetInt("isRate", 1);
                break;
            //later
            case 0:
                break;
            //yes
            case 1:
                PlayerPrefs.SetInt("isRate", 1);
                // The store page opens only when the URL string is not empty.
                if (!string.IsNullOrEmpty(androidUrl))
                {
                    Application.OpenURL(androidUrl);
                }
                break;
        }
    }
}
