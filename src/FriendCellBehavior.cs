/*
 * Shows a player name passed as a string; null or non-string data clears the label, and a missing
 * label is skipped.
 */
using UnityEngine;

public class FriendCellBehavior : InfiniteItemBehavior
{
    public UILabel PlayerName;

    public override void Init(object data)
    {
        string playerName = data as string;

        if (playerName != null)
        {
            if (PlayerName != null)
            {
                PlayerName.text = playerName;
            }
        }
        else
        {
            if (PlayerName != null)
            {
                PlayerName.text = string.Empty;
            }
        }

    }

}
