/*
 * Animates a sprite character that walks back and forth along x between MiyuAnimeMinX and
 * MiyuAnimeMaxX, now and then swapping the walking sprite for a jumping one. Update moves a shared
 * x position, turns around at either bound, writes the position to both sprites and then lets
 * animeSwitch decide which sprite is visible. Because the two sprites always share position and
 * facing, swapping them looks like one character.
 */
using System;
using UnityEngine;

public class MiyuAnimController : MonoBehaviour
{
	public UISprite MiyuAnimeWalk;
    public UISprite MiyuAnimeJump;
    public float MiyuAnimeMinX = 21;
    public float MiyuAnimeMaxX = 879;
    public float MiyuAnimeMoveSpeed = 2;
    public int MiyuJumpAnimeFrame = 7;
    public int MiyuJumpAnimeFrameRate = 12;
    public int JumpRandomMinSec = 5;
    public int JumpRandomMaxSec = 10;

    /// <summary>
    /// +1 moves right and -1 moves left. It also becomes the x scale, so the sprites face the way
    /// they move.
    /// </summary>
    int isRight = 1;
    float miyuAnimePosiX = 0;
    Vector3 miyuAnimePosiTmp = Vector3.zero;

    /// <summary>
    /// Starts true so the first switch shows the walking sprite and schedules a jump.
    /// </summary>
    bool isJump = true;
    float miyuJumpAnimeSec = 0;
    /// <summary>
    /// Already in the past by the first Update, so the first animeSwitch call switches at once.
    /// </summary>
    DateTime nextSwitchTime = DateTime.Now;

	void Start ()
	{
        // The jump is shown for its frame count over its frame rate. Example: 7 / 12 ≈ 0.583 s.
        miyuJumpAnimeSec = MiyuJumpAnimeFrame / (float)MiyuJumpAnimeFrameRate;
        miyuAnimePosiX = MiyuAnimeMinX;

        if (null != MiyuAnimeWalk)
        {
            miyuAnimePosiTmp = MiyuAnimeWalk.gameObject.transform.localPosition;
            miyuAnimePosiTmp.x = miyuAnimePosiX;
            MiyuAnimeWalk.gameObject.transform.localPosition = miyuAnimePosiTmp;

            MiyuAnimeWalk.gameObject.SetActive(true);
        }

        if (null != MiyuAnimeJump)
        {
            miyuAnimePosiTmp = MiyuAnimeJump.gameObject.transform.localPosition;
            miyuAnimePosiTmp.x = miyuAnimePosiX;
            MiyuAnimeJump.gameObject.transform.localPosition = miyuAnimePosiTmp;

            MiyuAnimeJump.gameObject.SetActive(false);
        }
	}
	
	void Update () 
	{
        // Moves a fixed amount per frame, so speed depends on frame rate. Example: speed 2 at 60
        // fps is 120 units a second.
        miyuAnimePosiX += MiyuAnimeMoveSpeed * isRight;
        if (miyuAnimePosiX > MiyuAnimeMaxX)
        {
            miyuAnimePosiX = MiyuAnimeMaxX;
            animeInverse();
        }
        else if (miyuAnimePosiX < MiyuAnimeMinX)
        {
            miyuAnimePosiX = MiyuAnimeMinX;
            animeInverse();
        }

        animePosiSet();
        animeSwitch();
	}

    void animeInverse()
    {
        // Called only after clamping to a bound, so the next step moves back inside the range.
        isRight *= -1;

        if (null != MiyuAnimeWalk)
        {
            MiyuAnimeWalk.gameObject.transform.localScale = new Vector3(isRight, 1, 1);
        }

        if (null != MiyuAnimeJump)
        {
            MiyuAnimeJump.gameObject.transform.localScale = new Vector3(isRight, 1, 1);
        }
    }

    void animePosiSet()
    {
        if (null != MiyuAnimeWalk)
        {
            miyuAnimePosiTmp = MiyuAnimeWalk.gameObject.transform.localPosition;
            miyuAnimePosiTmp.x = miyuAnimePosiX;
            MiyuAnimeWalk.gameObject.transform.localPosition = miyuAnimePosiTmp;
        }

        if (null != MiyuAnimeJump)
        {
            miyuAnimePosiTmp = MiyuAnimeJump.gameObject.transform.localPosition;
            miyuAnimePosiTmp.x = miyuAnimePosiX;
            MiyuAnimeJump.gameObject.transform.localPosition = miyuAnimePosiTmp;
        }

    }

    void animeSwitch()
    {
        if (DateTime.Now > nextSwitchTime)
        {
            if (isJump)
            {
                // Random jump time
                if (JumpRandomMaxSec < JumpRandomMinSec)
                {
                    JumpRandomMaxSec = JumpRandomMinSec;
                }
                // Int Range excludes its maximum. Example: 5 and 10 give 500 to 999, which is a
                // walk of 5.00 to 9.99 s. If Max equals Min, the walk always lasts Min seconds.
                int nRandom = UnityEngine.Random.Range(JumpRandomMinSec * 100, JumpRandomMaxSec * 100);
                nextSwitchTime = DateTime.Now.AddSeconds(nRandom / 100f);
            
                if (null != MiyuAnimeWalk)
                {
                    MiyuAnimeWalk.gameObject.SetActive(true);
                }

                if (null != MiyuAnimeJump)
                {
                    MiyuAnimeJump.gameObject.SetActive(false);
                }
                isJump = false;
            }
            else
            {
                // Jump Anime Cast Sec
                nextSwitchTime = DateTime.Now.AddSeconds(miyuJumpAnimeSec);

                // Walking pauses visually during the jump, but Update keeps moving x, so the
                // jumping sprite travels too.
                if (null != MiyuAnimeWalk)
                {
                    MiyuAnimeWalk.gameObject.SetActive(false);
                }

                if (null != MiyuAnimeJump)
                {
                    MiyuAnimeJump.gameObject.SetActive(true);
                }
                isJump = true;
            }
        }
    }
}
