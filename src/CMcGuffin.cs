/*
 * Trigger object that reports a player's touch to the game. bTriggered starts true, and the level
 * clears it each time it spawns or moves the McGuffin, so a touch counts only after it has been
 * placed.
 */
using UnityEngine;

public class CMcGuffin : MonoBehaviour
{
    public CGame game;
    public CGridPlatform gridPlatform;
    public bool bTriggered = true;
    // Use this for initialization
    public void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnTriggerEnter(Collider _col)
    {
        if (_col.tag == "Player")
        {
            if (!bTriggered)
            {
                if (game == null)
                {
                    game = GameObject.FindObjectOfType<CGame>();
                }
                // With a grid, the flag stays false here and only the level's next placement
                // resets it; without a grid, the parameterless overload is called once and the
                // flag then locks further touches.
                if (this.gridPlatform != null)
                {
                    game.addMcGuffin(gridPlatform);
                }
                else
                {
                    game.addMcGuffin();
                    bTriggered = true;
                }
            }
        }
    }
}
