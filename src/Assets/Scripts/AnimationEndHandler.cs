/*
 * Forwards EndAnimation calls to GameHandler.CloseGame, which shows the score and quits.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AnimationEndHandler : MonoBehaviour
{
    public void EndAnimation()
    {
        GameAssets.instance.gameHandler.GetComponent<GameHandler>().CloseGame();
    }
}
