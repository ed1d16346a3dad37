/*
 * A single reward row: an icon sized to its atlas sprite and a count label.
 */
using UnityEngine;

namespace OBDATEC
{
public class InteractiveRewardItem : MonoBehaviour {

	[SerializeField]
	private UISprite _iconSprite;

	[SerializeField]
	private UILabel _numLabel;

	private int _itemCount = 0;

	public int ItemCount
	{
		get
		{
			return _itemCount;
		}
		set
		{
			// Zero, negative or unchanged counts are ignored, so the label keeps the last positive
			// value. The label is untouched until the first positive count arrives.
			if (_itemCount != value && value > 0)
			{
				_numLabel.text = value.ToString();
				_itemCount = value;
			}
		}
	}

	public void SetIconSprite(string spriteName)
	{
		if (null != spriteName)
		{
			_iconSprite.spriteName = spriteName;

            UISpriteData data = _iconSprite.atlas.GetSprite(spriteName);
			// The size is set only when the atlas has the named sprite.
			if (data != null)
			{
				_iconSprite.SetDimensions(data.width, data.height);
			}
        }
	}
}
}
