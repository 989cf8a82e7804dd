/*
 * Holds scene references for the snake mini game, its borders, its UI and the main game object.
 * Other scripts reach them through the static instance.
 */
using UnityEngine;

public class GameAssets : MonoBehaviour
{
    public static GameAssets instance;
    [Header("Snake objects")]
    public GameObject snakeGameWindow;
    public GameObject snakeHeadPrefab;
    public GameObject snakeTailPrefab;
    public Transform snakeHolder;
    public GameObject foodPrefab;
    public Transform foodHolder;
    public GameObject snakeIcon;
    [Header("Snake border")]
    public Transform borderTop;
    public Transform borderBot;
    public Transform borderLeft;
    public Transform borderRight;
    [Header("SnakeUI")]
    public GameObject snakeClose;
    public GameObject highScore;
    public GameObject start;
    public GameObject snakeStart;
    public GameObject logo;

    [Header("Main game")]
    public GameObject gameHandler;


    void Awake()
    {
        // Another GameAssets running Awake later would replace this reference.
        instance = this;
    }
}
