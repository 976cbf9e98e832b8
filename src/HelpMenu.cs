using UnityEngine;

// This script is for showing and hiding the help menu.
public class HelpMenu : MonoBehaviour
{
    public bool isVisible;
    /// <summary>
    /// The help menu slides away by itself after this many seconds unless Show is called again.
    /// </summary>
    private float startTime = 15.0f;
    private float timeLeft = 15.0f;
    private bool decrementTime = true;
    private Vector3 movePos;
    private Vector3 showPos;
    private Vector3 hidePos;
    private bool move;

    // Start is called before the first frame update
    void Start()
    {
        isVisible = true;
        showPos = transform.position;
        hidePos = showPos;
        // Only x changes, so the menu slides sideways off screen to world x = -20.
        hidePos.x = -20;
        movePos = showPos;
    }

    // Update is called once per frame
    float slideSpeed = 5.0f;
    void Update()
    {
        // See if we've been displaying for too long
        if (decrementTime)
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft < 0)
            {
                Hide();
                decrementTime = false;
            }
        }

        // Move the menu
        if (move)
        {
            // Lerp by a fraction of the remaining distance eases out. It only stops when the
            // position compares equal, which Vector3's approximate equality eventually allows.
            transform.position = Vector3.Lerp(transform.position, movePos, slideSpeed * Time.deltaTime);
            
            if (transform.position == movePos)
            { 
                move = false;
            }
        }
    }

    public void Show()
    {
        move = true;
        movePos = showPos;
        // Showing restarts the full 15 s countdown.
        timeLeft = startTime;
        decrementTime = true;
        isVisible = true;
    }

    public void Hide()
    {
        move = true;
        movePos = hidePos;
        // A hidden menu never times out again until Show is called.
        decrementTime = false;
        isVisible = false;
    }
}
