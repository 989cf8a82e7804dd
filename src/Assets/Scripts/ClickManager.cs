/*
 * Handles left mouse clicks each frame. Each click fires the RightPress animator trigger, raycasts
 * at the clicked world point and acts on the tag of the collider hit. Depending on that tag it
 * asks GameHandler to close or start the mini game or close the whole game, or it destroys the
 * clicked object. The animator comes in Start from the GameHandler on this same GameObject.
 */
using UnityEngine;

public class ClickManager : MonoBehaviour
{
    private Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        GameHandler gameHandler = gameObject.GetComponent<GameHandler>();
        anim = gameHandler.anim;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Both press triggers are cleared first, so only the new RightPress stays pending.
            anim.ResetTrigger("LeftPress");
            anim.ResetTrigger("RightPress");
            anim.SetTrigger("RightPress");

            Vector3 convertedPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // A zero-length 2D raycast from the point returns the collider under the cursor, if
            // there is one.
            RaycastHit2D hit = Physics2D.Raycast(new Vector2(convertedPosition.x, convertedPosition.y), Vector2.zero);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.CompareTag("CloseSnake"))
                {
                    GameAssets.instance.gameHandler.GetComponent<GameHandler>().CloseMiniGame();
                }
                else if (hit.collider.gameObject.CompareTag("CloseButton"))
                {
                    Destroy(hit.collider.gameObject);
                }
                else if (hit.collider.gameObject.CompareTag("Start"))
                {
                    GameAssets.instance.gameHandler.GetComponent<GameHandler>().StartMiniGame();
                }
                else if (hit.collider.gameObject.CompareTag("CloseGame"))
                {
                    GameAssets.instance.gameHandler.GetComponent<GameHandler>().CloseGameWithButtonSequence();
                }
            }
        }
    }
}
