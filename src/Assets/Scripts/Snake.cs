/*
 * Controls the snake head. WASD changes direction, refusing a direct reversal, and fires the
 * LeftPress animator trigger; a timer moves the head one unit every period seconds. The tail is a
 * list of segment transforms, nearest to the head first. On each move the last segment jumps to
 * the head's old position and moves to the front; after eating, a new segment is created there
 * instead. Trigger contacts set flags for food and borders, and a tail hit reports the length to
 * the SnakeGameHandler given through SetSnakeHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Snake : MonoBehaviour
{
    /// <summary>
    /// The head starts moving right.
    /// </summary>
    private Vector2 dir = Vector2.right;

    // Snake body
    List<Transform> tail = new List<Transform>();
    bool ate;
    public float startPeriod = 0.05f;
    private float period;
    private float nextMove;

    // Border
    bool crossBorder;

    // Animation
    private Animator anim;

    private void Start()
    {
        GameHandler gameHandler = GameAssets.instance.gameHandler.GetComponent<GameHandler>();
        anim = gameHandler.anim;
        StartSnake();
    }
    private void StartSnake()
    {
        ate = false;
        crossBorder = false;

        period = startPeriod;
        nextMove = Time.time + startPeriod;
    }

    private SnakeGameHandler snakeHandler;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.A))
        {
            anim.ResetTrigger("LeftPress");
            anim.ResetTrigger("RightPress");
            anim.SetTrigger("LeftPress");
            // Pressing A while moving right is ignored, so the head can't turn straight back into
            // its tail.
            if (dir != Vector2.right)
            {
                dir = -Vector2.right;
            }
                
        }
        else if (Input.GetKey(KeyCode.S))
        {
            anim.ResetTrigger("LeftPress");
            anim.ResetTrigger("RightPress");
            anim.SetTrigger("LeftPress");
            if (dir != Vector2.up)
            {
                dir = -Vector2.up;
            }
                
        }
        else if (Input.GetKey(KeyCode.D))
        {
            anim.ResetTrigger("LeftPress");
            anim.ResetTrigger("RightPress");
            anim.SetTrigger("LeftPress");
            if (dir != -Vector2.right)
            {
                dir = Vector2.right;
            }
                
        }
        else if (Input.GetKey(KeyCode.W))
        {
            anim.ResetTrigger("LeftPress");
            anim.ResetTrigger("RightPress");
            anim.SetTrigger("LeftPress");
            if (dir != -Vector2.up)
            {
                dir = Vector2.up;
            }
        }

        // nextMove advances by period rather than being reset from Time.time, keeping steps on a
        // fixed schedule; at most one step happens per frame.
        if (Time.time > nextMove)
        {
            nextMove += period;
            Move();
        }
        
    }
    private void Move()
    {
        // v is the head's position before the move; a new or moved tail segment goes there.
        Vector2 v = transform.position;
        // After touching a border, the head jumps to the cell just inside the opposite border
        // instead of translating. For example, moving up with borderBot at y -10 and a top-border
        // scale of 1 puts it at y -9.
        if (crossBorder)
        {
            if (dir == Vector2.up)
            {
                transform.localPosition = new Vector2(transform.localPosition.x, (int)(GameAssets.instance.borderBot.localPosition.y + (int)Math.Ceiling(GameAssets.instance.borderTop.localScale.y))); // adds a top block in the death location
            }
            else if (dir == -Vector2.up)
            {
                transform.localPosition = new Vector2(transform.localPosition.x, (int)(GameAssets.instance.borderTop.localPosition.y - (int)Math.Ceiling(GameAssets.instance.borderTop.localScale.y)));
            }
            else if (dir == Vector2.right)
            {
                transform.localPosition = new Vector2((int)(GameAssets.instance.borderLeft.localPosition.x + (int)Math.Ceiling(GameAssets.instance.borderLeft.localScale.x)), transform.localPosition.y);
            }
            else if (dir == -Vector2.right)
            {
                transform.localPosition = new Vector2((int)(GameAssets.instance.borderRight.localPosition.x - (int)Math.Ceiling(GameAssets.instance.borderLeft.localScale.x)), transform.localPosition.y);
            }

            crossBorder = false;
        }
        else
        {
            // Translate moves one unit along dir in the head's local space.
            transform.Translate(dir);
        }


        if (ate) // check if head just consumed food
        {
            // create new tail node
            GameObject newTail = Instantiate(GameAssets.instance.snakeTailPrefab, v, Quaternion.identity);
            newTail.transform.parent = GameAssets.instance.snakeHolder;
            tail.Insert(0, newTail.transform);

            ate = false;

            // Tells the handler one food is gone, so another may spawn.
            snakeHandler.EatFood();
        }
        else if (tail.Count > 0)
        {
            // Moving the last segment to v and then to the front of the list shifts the whole body
            // forward without moving every segment.
            tail.Last().position = v;
            tail.Insert(0, tail.Last());
            tail.RemoveAt(tail.Count - 1);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Food"))
        {
            ate = true;
            // Each food shortens the step period by 2%: 0.05 s becomes 0.049 s after one, about
            // 0.041 s after ten.
            period *= 0.98f;
            Destroy(collision.gameObject);
        }
        else if (collision.CompareTag("Border"))
        {
            // The wrap happens on the next Move.
            crossBorder = true;
        }
        else if (collision.CompareTag("SnakeTail"))
        {
            Debug.Log("Collided with snake tail.");
            // The tail length is the score; the handler then clears the board and counts down to a
            // new round.
            snakeHandler.StartRestart(tail.Count);
        }
    }

    /// <summary>
    /// Counts tail segments only; the head is not included.
    /// </summary>
    public int GetSnakeCount()
    {
        return tail.Count();
    }

    public void SetSnakeHandler(SnakeGameHandler sh)
    {
        snakeHandler = sh;
    }
}
