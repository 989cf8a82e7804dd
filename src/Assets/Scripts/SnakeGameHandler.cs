/*
 * Runs rounds of the snake mini game. firstStart hides the intro UI and starts a round, which
 * spawns a head at the holder's origin and spawns food every 4 s after a 1 s delay, capped at
 * maxFoodCount pieces. When the snake hits its tail, StartRestart records a higher score here and
 * in GameHandler. It then clears all snake and food objects and shows a 3-second countdown that
 * Update steps through before the next round. SpawnFood raises foodCount and EatFood, called by
 * the snake, lowers it.
 */
using Unity.VisualScripting;
using UnityEngine;

public class SnakeGameHandler : MonoBehaviour
{
    public int maxFoodCount = 10;
    private int foodCount;
    /// <summary>
    /// Best length across rounds of this window.
    /// </summary>
    private int highScore;

    bool isRestarting;
    float restartTimer;
    public GameObject snakeHead;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("SnakeGameHandler.Start");
        highScore = 0;
        isRestarting = false;
        restartTimer = 0f;
    }

    public void firstStart()
    {
        Destroy(GameAssets.instance.start);
        GameAssets.instance.logo.SetActive(false);
        GameAssets.instance.snakeStart.SetActive(false);
        StartSnakeGame();
    }

    private void StartSnakeGame()
    {
        SpawnSnakeHead();

        CancelInvoke(); // drop a food spawn left over from the last game
        InvokeRepeating("SpawnFood", 1f, 4f);
        // foodCount starts at zero because StartRestart destroyed all food.
        foodCount = 0;
    }

    public void StartRestart(int score)
    {
        if (score > highScore)
        {
            highScore = score;
            GameAssets.instance.gameHandler.GetComponent<GameHandler>().highscore = score;
            GameAssets.instance.highScore.GetComponent<TMPro.TMP_Text>().text = score.ToString();
        }

        // destroy all childs of snake holder
        Transform snakeHolder = GameAssets.instance.snakeHolder;
        // Removes every segment, head included, so snakeHead tests false once the destroy takes
        // effect.
        for (int i = snakeHolder.childCount - 1; i >= 0; i--)
        {
            Destroy(snakeHolder.GetChild(i).gameObject);
        }
        // destroy all childs of food holder
        Transform foodHolder = GameAssets.instance.foodHolder;
        for (int i = foodHolder.childCount - 1; i >= 0; i--)
        {
            Destroy(foodHolder.GetChild(i).gameObject);
        }
        GameAssets.instance.logo.SetActive(true);
        GameAssets.instance.snakeStart.SetActive(true);
        GameAssets.instance.snakeStart.GetComponent<TMPro.TMP_Text>().text = "Starts in 3...";
        restartTimer = 3f;
        isRestarting = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (isRestarting)
        {
            // The text changes at 2 s and 1 s left; for example, a frame at 1.7 s shows "Starts in
            // 2...". At 0 the UI hides and a new round starts.
            restartTimer -= Time.deltaTime;
            if (restartTimer <= 2f && restartTimer > 1f)
            {
                GameAssets.instance.snakeStart.GetComponent<TMPro.TMP_Text>().text = "Starts in 2...";
            }
            else if (restartTimer <= 1f && restartTimer > 0f)
            {
                GameAssets.instance.snakeStart.GetComponent<TMPro.TMP_Text>().text = "Starts in 1...";
            }
            else if (restartTimer <= 0f)
            {
                // call start again here
                isRestarting = false;

                GameAssets.instance.logo.SetActive(false);
                GameAssets.instance.snakeStart.SetActive(false);

                StartSnakeGame();
            }
        }
    }

    private void SpawnSnakeHead()
    {
        Debug.Log("Spawned snake head.");
        GameObject newSnakeHead = Instantiate(GameAssets.instance.snakeHeadPrefab, Vector2.zero, Quaternion.identity);
        newSnakeHead.transform.parent = GameAssets.instance.snakeHolder;
        newSnakeHead.GetComponent<Snake>().SetSnakeHandler(this);
        snakeHead = newSnakeHead;
        // Set after parenting, so the head starts at the holder's origin.
        newSnakeHead.transform.localPosition = Vector2.zero;
    }

    private void SpawnFood()
    {
        // A SpawnFood call that fires during the countdown cancels itself; StartSnakeGame
        // schedules a fresh one.
        if (isRestarting)
        {
            CancelInvoke();
            return;
        }
        if (foodCount < maxFoodCount)
        {
            // Food lands strictly inside the borders, offset by the rounded-up border thickness.
            // For example, a left border at -10 and a right border at 10, each with scale 1, give
            // a range of -9 to 9, and the int cast truncates toward zero.
            int randomX = (int)Random.Range(GameAssets.instance.borderLeft.localPosition.x + (int)Mathf.Ceil(GameAssets.instance.borderLeft.localScale.x), GameAssets.instance.borderRight.localPosition.x - (int)Mathf.Ceil(GameAssets.instance.borderLeft.localScale.x));
            int randomY = (int)Random.Range(GameAssets.instance.borderBot.localPosition.y + (int)Mathf.Ceil(GameAssets.instance.borderTop.localScale.y), GameAssets.instance.borderTop.localPosition.y - (int)Mathf.Ceil(GameAssets.instance.borderTop.localScale.y));

            GameObject newFood = Instantiate(GameAssets.instance.foodPrefab, Vector2.zero, Quaternion.identity);
            newFood.transform.parent = GameAssets.instance.foodHolder;
            newFood.transform.localPosition = new Vector3(randomX, randomY, 0);

            foodCount++;
        }
    }

    /// <summary>
    /// Frees one slot under maxFoodCount.
    /// </summary>
    public void EatFood()
    {
        foodCount--;
    }
}
