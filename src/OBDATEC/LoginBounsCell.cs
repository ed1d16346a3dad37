/*
 * One cell of a login-reward grid. Awake finds its child objects by name: the icon sprite, stamp,
 * check mark and count label. BounsSpriteSetUp then fills the icon and count from a reward entry,
 * so Awake must have run first. StampOn shows the static stamp, StampPlay loads a stamp animation
 * prefab, and StampClose hides both.
 */
using UnityEngine;
using System.Collections.Generic;

using OBDATEC.Common ;
using OBDATEC;
using Zenlebex.Framework;
namespace OBDATEC
{
	public class LoginBounsCell : MonoBehaviour {

		[HideInInspector] public int ItemID ;
		[HideInInspector] public int RewardCount ;
		
		private GameObject _stampObject ;
		private GameObject _checkObject ;
		private UISprite _bounsSprite ;

		private UILabel _bounsLabel ;
		private GameObject _stampAnimation ;
		
		private List<LoginRewardData.Reward> _rewardData;

		public void BounsSpriteSetUp(LoginRewardData reward)
		{
			bool isRewardCoin = false; 

			// Items take precedence over coins. If both lists are empty, _rewardData keeps its
			// earlier value, which is null on the first call, and the indexing below fails.
			if (reward.RewardItems.Count > 0)
			{
				isRewardCoin = false;
				_rewardData = reward.RewardItems;
			}
			else if (reward.RewardCoins.Count > 0)
			{
				isRewardCoin = true;
				_rewardData = reward.RewardCoins;
			}


			// Only the first reward entry is shown.
			ItemID = _rewardData[0].ID;
			RewardCount = _rewardData[0].Count;

			if (isRewardCoin == true)
			{	
				// Coin icons come from a fixed ID-to-sprite-name map. An unknown ID leaves the
				// sprite unchanged.
				if (LoginRewardData.RewardPropsMap.ContainsKey (ItemID) == true) 
				{
					_bounsSprite.spriteName = LoginRewardData.RewardPropsMap[ItemID] ;
				}
			} 
			else 
			{
				// Item icons are looked up by the ID as a string, and the atlas holding that icon
				// is then loaded for the sprite.
				if (BaseData<string, Icontable>.Data.ContainsKey (ItemID.ToString ())) 
				{
					_bounsSprite.spriteName = BaseData< string , Icontable>.Data [ItemID.ToString ()].IconID ;
					UIAtlasLoader.LoadAtlas (ItemID, _bounsSprite,this) ;
				}
				else
				{
					Debug.Log ("[Icon not Found] Item ID :" + ItemID.ToString ()) ;
				}

			}


			// Awake logs nothing when the "Label" child is missing, so the label can be null here.
			if (_bounsLabel != null)
			{				
				_bounsLabel.text = RewardCount.ToString ();
				_bounsLabel.gameObject.SetActive(true);				
			}
			else
			{
				Debug.Log("[LoginBounsCell.BounsSpriteSetUp] _bounsLabel is null. gameObject : " + gameObject.name);
			}
		}

		public void StampOn()
		{			
			_stampObject.SetActive(true);
		}

        public void StampPlay()
        {
            List<object> paraObj = new List<object>();
            // Each call starts a new load, and OnLoadStampAnimation keeps the most recent result
            // for StampClose.
            StartCoroutine(UIPrefabManager.Instance.InstancePrefabAsync(gameObject, OnLoadStampAnimation, paraObj,  "ResourcesAB/AnimationUI/AnimationUI_LoginStamp", name));
        }

        public void StampClose()
        {
            // The animation is null until its load has completed.
            if (_stampAnimation != null)
            {
                _stampAnimation.SetActive(false);
            }
            _stampObject.SetActive(false);
        }

		void Awake()
		{
			Transform iconTrans = transform.FindChild("Sprite_Icon");
			
			if (iconTrans)
			{
				if (iconTrans.GetComponent<UISprite>())
				{
					_bounsSprite = iconTrans.GetComponent<UISprite>();
				}
				else
				{
					Debug.LogError("[LoginBounsCell.Awake]_bounsSprite is null. GameObject : " + gameObject.name);
				}
			}
			else
			{
				Debug.LogError("[LoginBounsCell.Awake]iconTrans is null. GameObject : " + gameObject.name);
			}

			Transform stampTrans = transform.FindChild("Sprite_Stamp");
			
			if (stampTrans)
			{
				_stampObject = stampTrans.gameObject;
			}
			else
			{
				Debug.LogError("[LoginBounsCell.Awake]stampTrans is null. GameObject : " + gameObject.name);
			}


			Transform checkTrans = transform.FindChild("Check");
			
			if (checkTrans)
			{
				_checkObject = checkTrans.gameObject;
			}
			else
			{
				// The check object is optional, so its absence is only a warning.
				Debug.LogWarning("[LoginBounsCell.Awake]checkTrans is null. GameObject : " + gameObject.name);
			}


			Transform labelTrans = transform.FindChild("Label");
			
			if (labelTrans)
			{
				if (labelTrans.GetComponent<UILabel>())
				{
					_bounsLabel = labelTrans.GetComponent<UILabel>();
				}
				else
				{
					Debug.LogError("[LoginBounsCell.Awake]_bounsLabel is null. GameObject : " + gameObject.name);
				}
			}
		}
        private void OnLoadStampAnimation(GameObject downloadedGameObject, List<object> paraObj)
        {
          
            if (downloadedGameObject == null)
            {
                Debug.LogError("[LoginBounsCell.OnLoadStampAnimation] downloadedGameObject is null");
                return;
            }

            // The reference is kept so StampClose can hide the animation.
            _stampAnimation = downloadedGameObject;
        }
	}
}
