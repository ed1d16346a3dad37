/*
 * Shows another player's profile panel, filled either from a name lookup on the server or from a
 * FriendData record already held. Instance lazily returns a placeholder component on an empty
 * GameObject. The first Init on the placeholder stores its argument and loads the CharacterInfo UI
 * prefab asynchronously; the load callback swaps the loaded component into _instance, copies
 * Callback, replays the Init and destroys the placeholder. Callback receives false when the panel
 * opens and true when OnClickReturn closes it.
 */
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using OBDATEC;
using OBDATEC.ClientPlugin;
using OBDATEC.Common;
using OBDATEC.Protocol;
using UnityEngine;

public class CharacterInfoScript : MonoBehaviour
{
	public UILabel Name;

	public UILabel Message;

	public UILabel Level;

	public UILabel Class;

	public UILabel Mood;

	public UISprite Career;

	public UITexture Texture;

	private static CharacterInfoScript _instance;

	/// <summary>
	/// True while _instance is the placeholder; being static, it describes the single shared
	/// instance rather than each component.
	/// </summary>
	private static bool _isDummy = true;

	/// <summary>
	/// Arguments held across the prefab load so the load callback can replay the matching Init
	/// overload.
	/// </summary>
	private static string _dummyname;

	private static FriendData _dummydata;

	public Action<bool> Callback = delegate
	{
	};

	/// <summary>
	/// Creating a placeholder also sets _isDummy, so a missing or destroyed instance goes back
	/// through the prefab load.
	/// </summary>
	public static CharacterInfoScript Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			GameObject dummyObject = new GameObject("CharacterInfoScript_dummyInstance");
			_instance = dummyObject.AddComponent<CharacterInfoScript>();
			_isDummy = true;
			return _instance;
		}
	}

	public void Init(string name)
	{
		if (_isDummy)
		{
			_dummyname = name;
			StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, _initStrCallback, "ResourcesAB/CommonUINew/CharacterInfo", "UI Root", true));
			return;
		}
		// On the loaded instance: announces the opening, subscribes to the people-view reply and
		// requests the named player's profile; labels are blanked until RefreshSearch fills them.
		Callback(false);
		BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.PeopleViewCallBack += RefreshSearch;
		BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.SendRPCPeopleView(name);
		Name.text = string.Empty;
		Level.text = string.Empty;
		Class.text = string.Empty;
		Mood.text = string.Empty;
		base.gameObject.SetActive(true);
	}

	/// <summary>
	/// Decodes the reply with NormalDictCodec and casts each field directly, so a missing key or a
	/// different boxed type throws. The nested miscel_data string is decoded twice, once for the
	/// mood text and once for tutorial state and avatar parts. Career values 1 and 2 pick their
	/// icons; any other value leaves the previous sprite.
	/// </summary>
	public void RefreshSearch(string data)
	{
		Dictionary<string, object> profile = NormalDictCodec.Decode(data);
		Name.text = (string)profile["role_name"];
		int level = (int)profile["role_level"];
		Level.text = level.ToString();
		Class.text = (string)profile["guild_name"];
		Dictionary<string, object> miscelData = NormalDictCodec.Decode((string)profile["miscel_data"]);
		Mood.text = (string)miscelData["mood_msg"];
		if ((byte)(int)profile["role_career"] == 1)
		{
			Career.spriteName = "mainUI_baitie_01";
		}
		if ((byte)(int)profile["role_career"] == 2)
		{
			Career.spriteName = "mainUI_hamo_01";
		}
		WBAvatarData wBAvatarData = new WBAvatarData();
		wBAvatarData.Name = (string)profile["role_name"];
		wBAvatarData.LV = (int)profile["role_level"];
		wBAvatarData.Career = (int)profile["role_career"];
		wBAvatarData.Gender = (int)profile["role_gender"];
		wBAvatarData.Weapon = (int)profile["role_weapon"];
		wBAvatarData.FaceStyle = (int)profile["role_face_style"];
		wBAvatarData.SkinColor = (int)profile["role_skin_color"];
		wBAvatarData.SkinIntensity = (double)profile["role_skin_intensity"];
		wBAvatarData.HairStyle = (int)profile["role_hair_style"];
		wBAvatarData.HairColorR = (double)profile["role_hair_color_r"];
		wBAvatarData.HairColorG = (double)profile["role_hair_color_g"];
		wBAvatarData.HairColorB = (double)profile["role_hair_color_b"];
		wBAvatarData.Order = (int)profile["role_order"];
		Dictionary<string, object> miscelDataCopy = NormalDictCodec.Decode((string)profile["miscel_data"]);
		wBAvatarData.TutorialState = (int)miscelDataCopy["role_tutorial_state"];
		wBAvatarData.AvatarPartsData = (string)miscelDataCopy["avatar_parts"];
		// The avatar render is set up only when a texture target is assigned.
		if (Texture != null)
		{
			AvatarManager.Instance.Init(Texture, null, AvatarManager.RenderTextureAsset.Avatar);
			AvatarManager.Instance.SetCharacterDetail(wBAvatarData, null);
		}
	}

	public void Init(FriendData data)
	{
		if (_isDummy)
		{
			_dummydata = data;
			StartCoroutine(Singleton<UIPrefabManager>.Instance.InstancePrefabAsync(base.gameObject, _initDataCallback, "ResourcesAB/CommonUINew/CharacterInfo", "UI Root", true));
			return;
		}
		Callback(false);
		base.gameObject.SetActive(true);
		Name.text = data.Name;
		Level.text = data.Level.ToString();
		Class.text = data.GuildName;
		Mood.text = data.Mood;
		if (data.Career == 1)
		{
			Career.spriteName = "mainUI_baitie_01";
		}
		if (data.Career == 2)
		{
			Career.spriteName = "mainUI_hamo_01";
		}
	}

	/// <summary>
	/// Undoes the subscription made by the name-based Init, hides the panel and releases the avatar
	/// render before reporting the close.
	/// </summary>
	public void OnClickReturn()
	{
		BasePlayerInfoMediator<SkillMediator>.Instance.OwnerInfo.PeopleViewCallBack -= RefreshSearch;
		base.gameObject.SetActive(false);
		AvatarManager.Instance.CleanInstance();
		Callback(true);
	}

	/// <summary>
	/// Runs when the prefab load finishes; on a null result nothing changes and the placeholder
	/// stays. The placeholder is captured before _instance is replaced so it can be destroyed after
	/// the replayed Init.
	/// </summary>
	private void _initStrCallback(GameObject downloadedGameObject, List<object> paraObj)
	{
		if (downloadedGameObject != null)
		{
			GameObject loadedObject = downloadedGameObject;
			CharacterInfoScript characterInfoScript = _instance;
			_instance = loadedObject.GetComponent<CharacterInfoScript>();
			_isDummy = false;
			loadedObject.SetActive(false);
			_instance.Callback = Callback;
			_instance.Init(_dummyname);
			Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(characterInfoScript.gameObject, false);
		}
	}

	/// <summary>
	/// Same swap as _initStrCallback, replaying the FriendData overload instead.
	/// </summary>
	private void _initDataCallback(GameObject downloadedGameObject, List<object> paraObj)
	{
		if (downloadedGameObject != null)
		{
			GameObject loadedObject = downloadedGameObject;
			CharacterInfoScript characterInfoScript = _instance;
			_instance = loadedObject.GetComponent<CharacterInfoScript>();
			_isDummy = false;
			loadedObject.SetActive(false);
			_instance.Callback = Callback;
			_instance.Init(_dummydata);
			Singleton<UIPrefabManager>.Instance.DestroyPrefabObj(characterInfoScript.gameObject, false);
		}
	}
}
