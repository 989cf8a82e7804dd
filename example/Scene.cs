// The game's scene, built in code as the Unity editor would hold it; the example and the tests load it.
// Art is blank: sprites are named placeholders.
using TMPro;
using UnityEngine;

/// <summary>
/// Build creates each object of the scene once and stores the references the scripts need straight
/// into the GameAssets and GameHandler fields as it goes.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The parent is set before localPosition, so x and y end up relative to the parent. A null
    /// parent leaves the object at the root, where local and world positions agree.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x, float y, string tag = "Untagged")
    {
        GameObject made = new GameObject(name) { tag = tag };
        made.transform.parent = parent?.transform;
        made.transform.localPosition = new Vector3(x, y, 0);
        return made;
    }

    // An object with a box collider, scaled to width by height.
    static GameObject Box(string name, GameObject parent, float x, float y, string tag, float width = 1, float height = 1)
    {
        // The collider keeps its default 1 by 1 size, so the scale alone sets the box: a width of
        // 21 and a height of 1 give a box 21 units wide and 1 high.
        GameObject box = Make(name, parent, x, y, tag);
        box.transform.localScale = new Vector3(width, height, 1);
        box.AddComponent<Collider2D>();
        return box;
    }

    static TMP_Text Text(string name, GameObject parent, float x, float y, string text)
    {
        // Text objects are untagged and get no collider, so clicks and trigger checks pass through
        // them.
        TMP_Text made = Make(name, parent, x, y).AddComponent<TextMeshProUGUI>();
        made.text = text;
        return made;
    }

    public static void Build()
    {
        // Prefabs is inactive, so the frame loop and clicks skip its children. A copy made from
        // one of them takes that prefab's own active flag, which is true, so it comes out live.
        GameObject prefabs = Make("Prefabs", null, 0, 0);
        prefabs.SetActive(false);
        GameAssets assets = Make("GameAssets", null, 0, 0).AddComponent<GameAssets>();
        assets.snakeHeadPrefab = Box("SnakeHead", prefabs, 0, 0, "Untagged");
        assets.snakeHeadPrefab.AddComponent<Snake>();
        assets.snakeTailPrefab = Box("SnakeTail", prefabs, 0, 0, "SnakeTail");
        assets.foodPrefab = Box("Food", prefabs, 0, 0, "Food");

        // The desktop: 100 by 60 units, the taskbar's clock and power button at the bottom.
        assets.gameHandler = Make("GameHandler", null, 0, 0);
        GameHandler handler = assets.gameHandler.AddComponent<GameHandler>();
        assets.gameHandler.AddComponent<ClickManager>();
        handler.top = Make("DesktopTop", null, 0, 30).transform;
        handler.bot = Make("DesktopBottom", null, 0, -30).transform;
        handler.left = Make("DesktopLeft", null, -50, 0).transform;
        handler.right = Make("DesktopRight", null, 50, 0).transform;
        handler.yearText = Text("Year", null, 40, -28, "2020");
        handler.monthText = Text("Month", null, 36, -28, "0");
        Box("PowerButton", null, -48, -28, "CloseGame");
        handler.notif = Make("Notification", null, 40, -22);
        Make("NotificationIcon", handler.notif, -4, 0);
        GameObject messages = Make("Messages", handler.notif, 0, 0);
        // Messages is made after NotificationIcon, so it is the notification's second child. Its
        // sixteen texts start hidden.
        for (int i = 1; i <= 16; i++)
        {
            Text("Message" + i, messages, 0, 0, "Life event " + i).gameObject.SetActive(false);
        }
        handler.notif.SetActive(false);

        handler.popUpHandler = Make("PopUps", null, 0, 0).transform;
        // Each pass of the loop below adds one sprite to every phase list, so the four lists end
        // with five sprites each, named by number and phase, such as "3 middle".
        var phases = new[] { (handler.youngPopUps, "young"), (handler.middlePopUps, "middle"), (handler.middleOldPopUps, "middleOld"), (handler.oldPopUps, "old") };
        for (int i = 1; i <= 5; i++)
        {
            // The pop-up templates are 4 by 3 boxes tagged CloseButton. Each prefab's name carries
            // the same number as its sprites.
            GameObject popUp = Box("PopUp" + i, prefabs, 0, 0, "CloseButton", 4, 3);
            popUp.AddComponent<SpriteRenderer>();
            popUp.AddComponent<ClosePopUp>();
            handler.popUpPrefabs.Add(popUp);
            foreach (var (list, phase) in phases)
            {
                list.Add(new Sprite { name = i + " " + phase });
            }
        }

        GameObject person = Make("Person", null, -30, -20);
        handler.anim = person.AddComponent<Animator>();
        // Each clip lasts 2 s and then sends EndAnimation to the behaviours on the person, among
        // them the AnimationEndHandler added below.
        handler.anim.clips["Die"] = (2f, "EndAnimation");
        handler.anim.clips["Leave"] = (2f, "EndAnimation");
        person.AddComponent<AnimationEndHandler>();
        handler.scoreCanvas = Make("ScoreCanvas", null, 0, 0);
        Text("Score", handler.scoreCanvas, 0, 0, "");
        handler.scoreCanvas.SetActive(false);

        // The snake window: a 19 by 19 field inside its borders; its buttons lie where no pop-up reaches.
        assets.snakeIcon = Make("SnakeIcon", null, -46, 24);
        assets.snakeGameWindow = Make("SnakeWindow", null, 34, 16);
        assets.snakeGameWindow.AddComponent<SnakeGameHandler>();
        assets.snakeHolder = Make("SnakeHolder", assets.snakeGameWindow, 0, 0).transform;
        assets.foodHolder = Make("FoodHolder", assets.snakeGameWindow, 0, 0).transform;
        // The borders sit 10 units from the window's centre and are 1 thick, which leaves rows and
        // columns -9 to 9 inside.
        assets.borderTop = Box("BorderTop", assets.snakeGameWindow, 0, 10, "Border", 21, 1).transform;
        assets.borderBot = Box("BorderBottom", assets.snakeGameWindow, 0, -10, "Border", 21, 1).transform;
        assets.borderLeft = Box("BorderLeft", assets.snakeGameWindow, -10, 0, "Border", 1, 21).transform;
        assets.borderRight = Box("BorderRight", assets.snakeGameWindow, 10, 0, "Border", 1, 21).transform;
        // The window is at (34, 16), so this button's world position is (46, 28) and the start
        // button's is (34, 11).
        assets.snakeClose = Box("CloseSnake", assets.snakeGameWindow, 12, 12, "CloseSnake");
        assets.highScore = Text("HighScore", assets.snakeGameWindow, -8, 12, "0").gameObject;
        assets.logo = Make("Logo", assets.snakeGameWindow, 0, 3);
        assets.snakeStart = Text("StartText", assets.snakeGameWindow, 0, -2, "Snake").gameObject;
        assets.start = Box("StartButton", assets.snakeGameWindow, 0, -5, "Start", 6, 2);
    }
}
