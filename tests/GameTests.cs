/*
 * Drives the scene only through Engine.Click, Press, Run and Frame, then reads results back from
 * scene objects, script fields and animator triggers. The constructor resets the Engine's static
 * lists before building, because objects and timers left by an earlier test would otherwise keep
 * running. xUnit makes a new instance for each test, so each test gets a fresh scene. Until
 * advances frame by frame up to a 600 s cap, and Feed, Steer and MonthLength build on it to wait
 * for the next food, the next head move or a whole month. Timing checks allow one frame of 1/60 s
 * either way.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Each test loads the example's scene and plays it through the stand-in's frame loop as a player would.
public class GameTests
{
    readonly GameAssets assets;
    readonly GameHandler handler;

    public GameTests()
    {
        Engine.Reset();
        Scene.Build();
        // One frame runs every script's Awake and Start before the references below are read.
        Engine.Frame();
        assets = GameAssets.instance;
        handler = assets.gameHandler.GetComponent<GameHandler>();
        // One food at a time, so that only the food that a test feeds is eaten.
        assets.snakeGameWindow.GetComponent<SnakeGameHandler>().maxFoodCount = 1;
    }

    /// <summary>
    /// The head is looked up on each use because a tail bite replaces the snake with a new one.
    /// </summary>
    Transform Head => assets.snakeGameWindow.GetComponent<SnakeGameHandler>().snakeHead.transform;
    int Length => Head.gameObject.GetComponent<Snake>().GetSnakeCount();
    string Month => handler.monthText.text;
    string Year => handler.yearText.text;
    /// <summary>
    /// The power button is found by its tag, as Scene keeps no reference to it.
    /// </summary>
    GameObject PowerButton => Engine.objects.First(obj => obj.CompareTag("CloseGame"));

    /// <summary>
    /// The click lands on the object's centre, and the newest active collider under that point
    /// takes it.
    /// </summary>
    static void Click(GameObject target) => Engine.Click(target.transform.position);

    static void Until(Func<bool> condition)
    {
        for (int frame = 0; !condition(); frame++)
        {
            // 60 frames a second for 600 s is 36000 frames.
            Assert.True(frame < 60 * 600, "not reached in 600 s of game time");
            Engine.Frame();
        }
    }

    // The next food lands under the snake's head, which eats it.
    void Feed()
    {
        int length = Length;
        Until(() => assets.foodHolder.childCount > 0);
        // The food is moved on top of the head, and the overlap pass of a following frame reports
        // the touch.
        assets.foodHolder.GetChild(0).position = Head.position;
        Until(() => Length == length + 1);
    }

    // Holds the key for one frame, then lets the head make its next move.
    Vector3 Steer(KeyCode key)
    {
        Vector3 from = Head.localPosition;
        // The key is held for this one frame only, because Frame clears held keys at its end. The
        // result is a single step, such as (1, 0, 0) for a move to the right.
        Engine.Press(key);
        Until(() => Head.localPosition != from);
        return Head.localPosition - from;
    }

    float MonthLength()
    {
        string month = Month;
        // Waiting for a change first starts the measurement on a month boundary rather than
        // mid-month.
        Until(() => Month != month);
        float start = Time.time;
        month = Month;
        Until(() => Month != month);
        return Time.time - start;
    }

    [Fact]
    public void StartButtonStartsSnakeClockAndPopUps_ClickOnEmptyDesktopOnlyPresses()
    {
        // (-20, 20) hits no collider, so nothing starts, yet the person still gets the RightPress
        // trigger.
        Engine.Click(new Vector3(-20, 20, 0));
        Engine.Run(2);
        Assert.Contains("RightPress", handler.anim.triggers);
        Assert.Equal(("0", "2020", 0, 0), (Month, Year, handler.popUpHandler.childCount, assets.snakeHolder.childCount));

        Click(assets.start);
        Assert.False(assets.start);
        Assert.False(assets.logo.activeSelf || assets.snakeStart.activeSelf);
        Assert.Equal(("1", 1, 1), (Month, handler.popUpHandler.childCount, assets.snakeHolder.childCount));
        float started = Time.time;
        Until(() => assets.foodHolder.childCount == 1);
        // The range allows the food to appear a frame either side of 1 s.
        Assert.InRange(Time.time - started, 0.99f, 1.02f);
    }

    [Fact]
    public void ClockCountsMonthsAndYears_PhaseAndMonthLengthChangeAtMilestones()
    {
        Click(assets.start);
        Click(assets.snakeClose);
        Engine.Run(0.94f * 2.5f);
        Assert.Equal(("3", "2021"), (Month, Year));
        foreach (var (year, stage, period) in new[] { ("2030", "Stage2", 0.94f), ("2040", "Stage3", 0.47f), ("2060", "Stage4", 0.42f) })
        {
            Until(() => Year == year);
            // The stage trigger appears one frame after the year text changes.
            Assert.DoesNotContain(stage, handler.anim.triggers);
            Engine.Frame();
            Assert.Contains(stage, handler.anim.triggers);
            Assert.InRange(MonthLength(), period - Time.deltaTime, period + Time.deltaTime);
        }
    }

    [Fact]
    public void NotificationShowsInFebruaryOfListedYear_ItsMessageIsUsedUpSevenSecondsLater()
    {
        Transform messages = handler.notif.transform.GetChild(1);
        Click(assets.start);
        Until(() => handler.notif.activeSelf);
        Assert.Equal(("2", "2022"), (Month, Year));
        Assert.True(messages.GetChild(0).gameObject.activeSelf);
        // 6.9 s, then 0.2 s more, bracket the seven seconds.
        Engine.Run(6.9f);
        Assert.True(handler.notif.activeSelf);
        Engine.Run(0.2f);
        Assert.False(handler.notif.activeSelf);
        // One of the sixteen messages is gone.
        Assert.Equal(15, messages.childCount);
    }

    [Fact]
    public void PopUpsComeEveryThreeSeconds_WithoutRepeatInsideTheDesktop_OverloadAtTen()
    {
        Click(assets.start);
        // One pop-up comes at the start and one more at each of 3, 6, 9 and 12 s, which gives
        // five.
        Engine.Run(12.1f);
        Assert.Equal(5, handler.popUpHandler.childCount);
        Sprite[] sprites = new Sprite[5];
        for (int i = 0; i < 5; i++)
        {
            Transform popUp = handler.popUpHandler.GetChild(i);
            sprites[i] = popUp.gameObject.GetComponent<SpriteRenderer>().sprite;
            Assert.Contains(sprites[i], handler.youngPopUps);
            // The first character of the sprite's name is its number, which must match the prefab
            // the copy came from.
            Assert.Equal("PopUp" + sprites[i].name[0], popUp.gameObject.name);
            Assert.InRange(popUp.position.x, handler.left.position.x, handler.right.position.x);
            Assert.InRange(popUp.position.y, handler.bot.position.y, handler.top.position.y);
        }
        Assert.Equal(5, sprites.Distinct().Count());

        Until(() => handler.popUpHandler.childCount == 10);
        Assert.DoesNotContain("Leave", handler.anim.triggers);
        Engine.Frame();
        Assert.Contains("Leave", handler.anim.triggers);
        Assert.False(assets.snakeGameWindow || handler.popUpHandler);
        Assert.False(handler.notif.activeSelf);
    }

    [Fact]
    public void ClickOnPopUpRemovesIt_AsDoesClosePopUpClose()
    {
        Click(assets.start);
        Click(handler.popUpHandler.GetChild(0).gameObject);
        Assert.Equal(0, handler.popUpHandler.childCount);
        Until(() => handler.popUpHandler.childCount == 1);
        handler.popUpHandler.GetChild(0).gameObject.GetComponent<ClosePopUp>().Close();
        Engine.Frame();
        Assert.Equal(0, handler.popUpHandler.childCount);
    }

    [Fact]
    public void SnakeSteersWithoutReversing_EatsAndGrows_WrapsAtTheBorder()
    {
        Click(assets.start);
        Feed();
        Assert.Equal(2, assets.snakeHolder.childCount);
        Until(() => Head.localPosition.x == 0);
        // Pressing A while moving right still gives a step of +1 in x, so the snake does not
        // reverse.
        Assert.Equal(new Vector3(1, 0, 0), Steer(KeyCode.A));
        Assert.Equal(new Vector3(0, 1, 0), Steer(KeyCode.W));
        Assert.Contains("LeftPress", handler.anim.triggers);
        Assert.Equal(new Vector3(0, 1, 0), Steer(KeyCode.S));
        Until(() => Head.localPosition.y == assets.borderTop.localPosition.y);
        // From y 10, level with the top border, the next move up lands at -9, a step of -19.
        Assert.Equal(-19, Steer(KeyCode.W).y);
    }

    // Four foods, then a U-turn into the tail.
    void BiteTail()
    {
        // Four foods give a tail long enough that turning up, left and then down brings the head
        // back onto it.
        for (int i = 0; i < 4; i++)
        {
            Feed();
        }
        Until(() => Head.localPosition.x == 0);
        Steer(KeyCode.W);
        Steer(KeyCode.A);
        Steer(KeyCode.S);
        // One more frame lets the overlap pass see the head on the tail.
        Engine.Frame();
    }

    [Fact]
    public void TailBite_ShowsHighScore_CountsDownToANewSnake()
    {
        Click(assets.start);
        BiteTail();
        Assert.Equal(("4", 4), (assets.highScore.GetComponent<TMP_Text>().text, handler.highscore));
        Assert.Equal(0, assets.snakeHolder.childCount);
        Assert.True(assets.logo.activeSelf);
        // Each second the countdown text steps down by one.
        foreach (string countdown in new[] { "Starts in 3...", "Starts in 2...", "Starts in 1..." })
        {
            Assert.Equal(countdown, assets.snakeStart.GetComponent<TMP_Text>().text);
            Engine.Run(1);
        }
        Engine.Frame();
        Assert.False(assets.snakeStart.activeSelf);
        Assert.Equal(0, Length);
        // The new snake's food comes every 4 s, as before: one in 4.5 s, on the desktop or eaten.
        assets.snakeGameWindow.GetComponent<SnakeGameHandler>().maxFoodCount = 10;
        Engine.Run(4.5f);
        Steer(KeyCode.D);
        // One food has come in 4.5 s. It is either still in the holder or has been eaten, in which
        // case the length is 1.
        Assert.Equal(1, assets.foodHolder.childCount + Length);
        // Closing the window with the shorter new snake keeps the high score.
        Click(assets.snakeClose);
        Assert.Equal(4, handler.highscore);
    }

    [Fact]
    public void CloseSnakeKeepsItsLengthAsHighScore_EndsPopUps_ClockGoesOn()
    {
        Click(assets.start);
        Feed();
        Click(assets.snakeClose);
        Assert.False(assets.snakeGameWindow || assets.snakeIcon || handler.popUpHandler);
        Assert.Equal(1, handler.highscore);
        string month = Month;
        Engine.Run(1);
        Assert.NotEqual(month, Month);
    }

    [Fact]
    public void PastYear2080ThePersonDies_EndScreenFollows()
    {
        Click(assets.start);
        Click(assets.snakeClose);
        Until(() => handler.anim.triggers.Contains("Die"));
        Assert.Equal("2081", Year);
        Assert.False(handler.notif.activeSelf);
        Until(() => Engine.quit);
        Assert.Equal("Highscore: 0", handler.scoreCanvas.GetComponentInChildren<TMP_Text>().text);
    }

    [Fact]
    public void PowerButtonStopsClockAndPopUps_ClosesSnake_PlaysLeave()
    {
        Click(assets.start);
        Engine.Run(1);
        Click(PowerButton);
        Assert.Contains("Leave", handler.anim.triggers);
        Assert.False(assets.snakeGameWindow || assets.snakeIcon);
        Assert.False(handler.popUpHandler.gameObject.activeSelf || handler.notif.activeSelf);
        string month = Month;
        Engine.Run(3);
        // After the power button, neither the month nor the pop-up count moves; the count stays at
        // the one pop-up from the start.
        Assert.Equal((month, 1), (Month, handler.popUpHandler.childCount));
    }

    [Fact]
    public void PowerButtonInTheRestartCountdownKeepsTheHighScore()
    {
        Click(assets.start);
        BiteTail();
        Click(PowerButton);
        Assert.Equal(4, handler.highscore);
    }

    [Fact]
    public void EndOfLeaveAnimationShowsHighScore_QuitsThreeSecondsLater()
    {
        Click(assets.start);
        Feed();
        Click(PowerButton);
        // The Leave clip lasts 2 s, so 2.1 s is past its end.
        Engine.Run(2.1f);
        Assert.True(handler.scoreCanvas.activeSelf);
        Assert.Equal("Highscore: 1", handler.scoreCanvas.GetComponentInChildren<TMP_Text>().text);
        // 2.8 s, then 0.2 s more, put the quit check on either side of 3 s after the score shows.
        Engine.Run(2.8f);
        Assert.False(Engine.quit);
        Engine.Run(0.2f);
        Assert.True(Engine.quit);
    }
}
