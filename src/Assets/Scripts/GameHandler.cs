/*
 * Runs the main loop. TimeManager, driven by InvokeRepeating, advances a month/year clock, the
 * life phase changes at milestone years, and PopUp spawns popups at intervals from per-phase
 * sprite pools. The timed methods TimeManager and PopUp do not change phase or end the game
 * themselves: they set the changePhase, Die or popUpOverload flags and cancel all invokes. Update
 * acts on those flags, restarting the timers at the new phase's speed or running an end sequence.
 * The clock first starts when StartMiniGame calls StartGame. CloseGame shows the highscore and
 * quits after three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameHandler : MonoBehaviour
{
    public TMP_Text yearText;
    public TMP_Text monthText;
    public GameObject notif;
    /// <summary>
    /// Seconds left before the notification hides; it counts down only while notifActive is set.
    /// </summary>
    private float notifLife;
    private bool notifActive;
    private int year;
    private int month;
    private int nextMilestone;
    /// <summary>
    /// Selects which sprite pool refills currentSpriteList in PopUp.
    /// </summary>
    private Phases phase;
    private enum Phases {young, middle, middleOld, old };
    private bool changePhase;
    private bool Die;
    /// <summary>
    /// Seconds per TimeManager tick, one month each, in the young and middle phases; for example 12
    /// × 0.94 s ≈ 11.3 s per in-game year. The middleOld and old phases use the shorter periods
    /// below, so time runs faster.
    /// </summary>
    private float youngPeriod = 0.94f;
    private float middleOldPeriod = 0.47f;
    private float oldPeriod = 0.42f;
    private float popUpPeriod = 3f;
    private bool popUpOverload;
    private bool popUpsActive;
    /// <summary>
    /// When popUpHandler holds this many children right after a spawn, PopUp flags an overload.
    /// </summary>
    private int maxPopUpCount = 10;
    private float notifMaxLife = 7f;
    public Transform popUpHandler;
    public List<GameObject> popUpPrefabs = new List<GameObject>();
    public List<Sprite> youngPopUps = new List<Sprite>();
    public List<Sprite> middlePopUps = new List<Sprite>();
    public List<Sprite> middleOldPopUps = new List<Sprite>();
    public List<Sprite> oldPopUps = new List<Sprite>();

    /// <summary>
    /// Working copy of the current phase's pool. PopUp removes each sprite it shows and refills the
    /// list only when it is empty, so every sprite in a pool is shown once before any repeats.
    /// </summary>
    public List<Sprite> currentSpriteList;


    // Desktop borders
    [Header("Desktop borders")]
    public Transform top;
    public Transform bot;
    public Transform left;
    public Transform right;
    // Animation stuff
    [Header("Animation stuff")]
    public Animator anim;
    // End screen
    public GameObject scoreCanvas;
    /// <summary>
    /// Best snake length seen. SnakeGameHandler writes it on restart and the close paths write it;
    /// CloseGame displays it.
    /// </summary>
    public int highscore;
    // Start is called before the first frame update
    void Start()
    {
        year = 2020;
        // Month starts at 0, so the first TimeManager tick shows month 1 and increments the year
        // to 2021.
        month = 0;
        phase = Phases.young;
        nextMilestone = 2030; // Milestone 1, start
        // A copy, so PopUp's removals leave youngPopUps intact.
        currentSpriteList = new List<Sprite>(youngPopUps);
        changePhase = false;
        popUpOverload = false;
        Die = false;
        popUpsActive = true;
        notifLife = 0f;
        notifActive = false;
        highscore = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Overload is handled first and clears changePhase, so a phase change requested in the
        // same frame is dropped.
        if (popUpOverload)
        {
            CancelInvoke();
            changePhase = false; // Prevent simutaneous die and phase change
            popUpOverload= false;

            OverloadSequence();
        }

        // The branch follows the year reached. For example, the tick that reaches January 2030
        // sets changePhase; 2030 falls in the first range, so the middle phase starts and
        // nextMilestone becomes 2040.
        if (changePhase)
        {
            CancelInvoke();
            if (year >= 2030 && year < 2040) // Milestone 2, changed phase to middle age
            {
                anim.ResetTrigger("Stage1");
                anim.SetTrigger("Stage2");
                nextMilestone = 2040;
                month = 0;
                phase = Phases.middle;
                if (popUpsActive)
                {
                    // PopUp restarts only while popups are enabled; CloseMiniGame turns them off
                    // for good.
                    InvokeRepeating("PopUp", 0f, popUpPeriod);
                }
                InvokeRepeating("TimeManager", 0f, youngPeriod);
            }
            else if (year >= 2040 && year < 2060) // Milestone 3, changed phase to middle age and old
            {
                anim.ResetTrigger("Stage2");
                anim.SetTrigger("Stage3");
                nextMilestone = 2060;
                month = 0;
                phase = Phases.middleOld;
                if (popUpsActive)
                {
                    InvokeRepeating("PopUp", 0f, popUpPeriod);
                }
                InvokeRepeating("TimeManager", 0f, middleOldPeriod);
            }
            else if (year >= 2060 && year < 2081) // Milestone 4, changed phase to Old age
            {
                anim.ResetTrigger("Stage3");
                anim.SetTrigger("Stage4");
                nextMilestone = 2080;
                month = 0;
                phase = Phases.old;
                if (popUpsActive)
                {
                    InvokeRepeating("PopUp", 0f, popUpPeriod);
                }
                InvokeRepeating("TimeManager", 0f, oldPeriod);
            }
            else if (year >= 2081) // Milestone 5, death
            {
                // Die set here is handled by the block below in this same Update.
                Die = true;
            }
            changePhase = false;
        }

        // Clearing Die first makes DieSequence run once, and cancelling invokes stops the clock
        // and popups.
        if (Die)
        {
            changePhase = false; // Prevent simutaneous die and phase change
            popUpOverload = false;
            Die = false; // Prevent simultaneous completion

            CancelInvoke(); // Start the death sequence

            DieSequence();
        }
        // Counts down in real time each frame. When it expires, the notification's content child
        // is destroyed and the panel is hidden.
        if (notifActive)
        {
            notifLife -= Time.deltaTime;
            if (notifLife <= 0f)
            {
                notifActive = false;
                Destroy(notif.transform.GetChild(1).GetChild(0).gameObject);
                notif.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the notification panel and its content child and resets the lifetime to notifMaxLife;
    /// Update hides it once that runs out.
    /// </summary>
    private void ActivateNotif()
    {
        Debug.Log("Activate notification");
        if (!notifActive)
        {
            notif.SetActive(true);
            notif.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            Destroy(notif.transform.GetChild(1).GetChild(0).gameObject);
            notif.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
        }

        notifActive = true;
        notifLife = notifMaxLife;
    }

    /// <summary>
    /// Advances the month display. Past 12 it wraps to 1 and cancels every pending invoke on this
    /// component.
    /// </summary>
    private void MonthCountDown()
    {
        month++;
        if (month > 12)
        {
            month = 1;
            CancelInvoke();
        }
        monthText.text = month.ToString();
    }
    /// <summary>
    /// Folds the live snake length into highscore if a head exists. It then destroys the snake
    /// window, its icon and the popup container, and disables popups so later phase changes don't
    /// restart PopUp.
    /// </summary>
    public void CloseMiniGame()
    {
        if (GameAssets.instance.snakeGameWindow.GetComponent<SnakeGameHandler>().snakeHead)
        {
            highscore = Mathf.Max(highscore, GameAssets.instance.snakeGameWindow.GetComponent<SnakeGameHandler>().snakeHead.GetComponent<Snake>().GetSnakeCount());
        }
        Destroy(GameAssets.instance.snakeGameWindow);
        Destroy(GameAssets.instance.snakeIcon);
        popUpsActive = false;
        Destroy(popUpHandler.gameObject);
    }

    /// <summary>
    /// Starting the snake game also starts the life clock and the popups.
    /// </summary>
    public void StartMiniGame()
    {
        GameAssets.instance.snakeGameWindow.GetComponent<SnakeGameHandler>().firstStart();
        StartGame();
    }

    public void DieSequence()
    {
        Debug.Log("Die");
        // popUpHandler is checked because CloseMiniGame may already have destroyed it.
        if (popUpHandler)
        {
            popUpHandler.gameObject.SetActive(false);
        }
        notif.SetActive(false);
        anim.SetTrigger("Die");
    }

    /// <summary>
    /// Update calls this after PopUp flags an overload, with invokes already cancelled.
    /// </summary>
    public void OverloadSequence()
    {
        // Fires off if the popup max is hit (someone dies)

        CloseMiniGame(); // close mini game

        popUpHandler.gameObject.SetActive(false); // disable popups
        notif.SetActive(false); // disable notification

        anim.SetTrigger("Leave"); // play go away animation
    }
    /// <summary>
    /// Reached from the CloseGame click. It stops timers and pending flags, hides popups and the
    /// notification, keeps the snake length in highscore, then plays Leave.
    /// </summary>
    public void CloseGameWithButtonSequence()
    {
        Debug.Log("Closing pc manually, exit.");
        changePhase = false; // Prevent simutaneous die and phase change
        popUpOverload = false;
        CancelInvoke();
        if (popUpHandler)
        {
            popUpHandler.gameObject.SetActive(false); // disable popups
        }
        notif.SetActive(false); // disable notification

        // The snake window is already gone if the mini game was closed earlier.
        if (GameAssets.instance.snakeGameWindow)
        {
            if (GameAssets.instance.snakeGameWindow.GetComponent<SnakeGameHandler>().snakeHead)
            {
                highscore = Mathf.Max(highscore, GameAssets.instance.snakeGameWindow.GetComponent<SnakeGameHandler>().snakeHead.GetComponent<Snake>().GetSnakeCount());
            }
            else
            {
                highscore = Mathf.Max(highscore, 0);
            }
            Destroy(GameAssets.instance.snakeGameWindow); // close mini game
            Destroy(GameAssets.instance.snakeIcon);
        }

        anim.SetTrigger("Leave"); // play go away animation
    }
    /// <summary>
    /// Shows the score canvas with the highscore; waitSeconds then quits after 3 seconds.
    /// Application.Quit has no effect in the editor.
    /// </summary>
    public void CloseGame()
    {
        scoreCanvas.SetActive(true);
        scoreCanvas.GetComponentInChildren<TextMeshProUGUI>().text = "Highscore: " + highscore.ToString();
        StartCoroutine(waitSeconds());
    }

    IEnumerator waitSeconds()
    {
        yield return new WaitForSeconds(3);
        Debug.Log("Quitting application.");
        Application.Quit();
    }

    // INTERNAL FUNCTIONS //
    private void StartGame()
    {
        // Both start with no delay, so the first month and the first popup come at once.
        InvokeRepeating("TimeManager", 0f, youngPeriod);
        InvokeRepeating("PopUp", 0f, popUpPeriod);
    }


    /// GENERAL COUNTERS
    private void TimeManager()
    {
        // Each tick is one month, and wrapping from 12 back to 1 marks a new year.
        month++;
        if (month > 12)
        {
            month = 1;
        }
        monthText.text = month.ToString();

        if (month == 1)
        {
            year++;
            yearText.text = year.ToString();
        }

        // Fires only in January of a milestone year. For example, with nextMilestone 2040 the tick
        // reaching January 2040 sets changePhase and stops all invokes, so Update restarts them at
        // the next phase's speed.
        if ((year >= nextMilestone) && (month == 1)) // milestone
        {
            changePhase = true; //set a flag to change phase
            CancelInvoke();
        }

        // In the final phase this ends the game in December of 2080 or later.
        if ((month == 12) && (year >= 2080)) // reached end of game
        {
            Die = true; //set a flag to end game
            CancelInvoke();
        }

        // A notification appears in February of each listed year.
        if (year == 2022 || year == 2025 || year == 2028 || year == 2033 || year == 2035 || year == 2036 || year == 2037 || year == 2039 || year == 2042 || year == 2045 || year == 2048 || year == 2052 || year == 2057 || year == 2059 || year == 2068 || year == 2072)
        {
            if (month == 2)
            {
                ActivateNotif();
            }
        }
    }

    private void PopUp()
    {
        if (popUpsActive) // if popups enabled spawn prefabs
        {
            // Refills from the current phase's pool once the working list is used up; copying
            // keeps the source list unchanged.
            if (currentSpriteList.Count <= 0)
            {
                switch (phase)
                {
                    case Phases.young: currentSpriteList = new List<Sprite>(youngPopUps); break;
                    case Phases.middle: currentSpriteList = new List<Sprite>(middlePopUps); break;
                    case Phases.middleOld: currentSpriteList = new List<Sprite>(middleOldPopUps); break;
                    case Phases.old: currentSpriteList = new List<Sprite>(oldPopUps); break;
                }
            }
            int randomIndex;
            if (currentSpriteList.Count == 1)
            {
                randomIndex = 0;
            }
            else
            {
                randomIndex = Random.Range(0, currentSpriteList.Count - 1);
            }
                Sprite randomSprite = currentSpriteList[randomIndex];
                currentSpriteList.RemoveAt(randomIndex);
                // Sprite names must start with a digit giving the 1-based prefab number. A name
                // starting with '3' picks popUpPrefabs[2], and a non-digit first character makes
                // int.Parse throw.
                int listIndex = (int.Parse(randomSprite.name.Substring(0, 1))) - 1;

                // spawning actions
                PopUpExecute(popUpPrefabs[listIndex], randomSprite, listIndex);

                // Checked after spawning, so the spawn that brings the container to 10 children
                // flags an overload for Update. Popups destroyed by ClosePopUp lower this count.
                if (popUpHandler.childCount >= maxPopUpCount) // flag for overload if max hit
                {
                    popUpOverload = true;
                    CancelInvoke();
                }
        }
    }

    /// <summary>
    /// Margins per prefab index keep the popup inside the desktop borders. For example, index 2
    /// places x between left+35 and right-35; indices above 4 get no margin.
    /// </summary>
    private void PopUpExecute(GameObject ppPrefab, Sprite ppSprite, int ppIndex) // instantiates said popup
    {
        int horMargin = 0;
        int verMargin = 0;
        switch (ppIndex)
        {
            case 0: horMargin = 13; verMargin = 19; break;
            case 1: horMargin = 8; verMargin = 11; break;
            case 2: horMargin = 35; verMargin = 21; break;
            case 3: horMargin = 9; verMargin = 10; break;
            case 4: horMargin = 12; verMargin = 6; break;
        }
        float randomHor = Random.Range(left.position.x + horMargin, right.position.x - horMargin);
        float randomVer = Random.Range(bot.position.y + verMargin, top.position.y - verMargin);
        GameObject newPopUp = Instantiate(ppPrefab, new Vector2(randomHor, randomVer), Quaternion.identity);
        // Parenting to popUpHandler makes the popup count toward maxPopUpCount.
        newPopUp.transform.parent = popUpHandler;
        newPopUp.GetComponent<SpriteRenderer>().sprite = ppSprite;
    }
}
