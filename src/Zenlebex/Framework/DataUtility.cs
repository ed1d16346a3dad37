/*
 * Sets up and fills the game's static data tables, each held by a separate generic BaseData<TKey,
 * TValue> instantiation. InitAttributesInfo runs at most once under the _initialized flag. It
 * registers a file loader chosen by resource mode, then gives each table its file name and an
 * OnLoaded<T> callback. LoadAllAttributes and LoadSceneAttributes call Load on the tables, so
 * registration has to come first or the tables would have no FilePath or loader. After the scene
 * tables are loaded, SetSceneMainIDInSceneElement walks SceneMain → SceneOrderSet → SceneGroup →
 * SceneElement and stamps each reachable element with the ID of the SceneMain that owns it.
 */
using OBDATEC;
using OBDATEC.Common;
using Common;

namespace Zenlebex.Framework {
    /// <summary>
    /// All state here is static and shared process-wide, including the _initialized flag and every
    /// BaseData table's FilePath and handlers.
    /// </summary>
    public static class DataUtility{
	public static void EditorForceInit(ResourceModeType resMode){
	}

	/// <summary>
	/// This flag is set to true only on the last line of InitAttributesInfo, and every public entry
	/// point checks it first. Without it, a second call would register the loader again and add
	/// each OnLoaded&lt;T&gt; handler a second time, because += appends to the existing invocation
	/// list.
	/// </summary>
	static bool _initialized = false;

        /// <summary>
        /// 遊戲檔案初始化
        /// </summary>
        private static void InitAttributesInfo(global::Common.ResourceModeType resMode) {
            // Only ResourceModeType.Resource selects ClientFileLoaderFromResource, and any other
            // mode falls through to ClientFileLoader. The loader is registered on the non-generic
            // BaseData before any table is configured or loaded.
            if (resMode == ResourceModeType.Resource) {
                BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            } else {
                BaseData.RegisterLoader(new ClientFileLoader());
            }

            // 加入內部檔名
            BaseData<int, MobAttributeData>.FilePath = "MobAttribute";
            // Each closed generic type, such as BaseData<int, MobAttributeData>, has its own
            // static FilePath and OnLoaded. These settings therefore apply to exactly one table.
            // The key type is part of that identity, so the matching Load call must use the same
            // <int, ...> or <string, ...> pair.
            BaseData<int, MobAttributeData>.OnLoaded += OnLoaded<MobAttributeData>;
            BaseData<string, EffectListAttributeData>.FilePath = "EffectList";
            // EffectListAttributeData is keyed by string rather than int, so its rows are looked
            // up by a string key.
            BaseData<string, EffectListAttributeData>.OnLoaded += OnLoaded<EffectListAttributeData>;

            BaseData<int, InGameCameraData>.FilePath = "InGameCamera";
            // InGameCameraData is given a file name and handler here, but LoadAllAttributes has no
            // Load call for it.
            BaseData<int, InGameCameraData>.OnLoaded += OnLoaded<InGameCameraData>;

            BaseData<int, CronJobData>.FilePath = "00000000_CronJob";
            BaseData<int, CronJobData>.OnLoaded += OnLoaded<CronJobData>;
            BaseData<int, RpPresentGroupData>.FilePath = "00000000_RpPresent";
            BaseData<int, RpPresentGroupData>.OnLoaded += OnLoaded<RpPresentGroupData>;
            BaseData<int, SystemRewardData>.FilePath = "00000000_System_Reward";
            BaseData<int, SystemRewardData>.OnLoaded += OnLoaded<SystemRewardData>;
            BaseData<int, ItemFilterData>.FilePath = "00000000_ItemFilterData";
            BaseData<int, ItemFilterData>.OnLoaded += OnLoaded<ItemFilterData>;
            // Constant uses string keys, as do UnicodeRule, MapSize, BaitoData, Icontable,
            // DiamondTable and ShoppingFilter further down.
            BaseData<string, Constant>.FilePath = "00000000_Constant";
            BaseData<string, Constant>.OnLoaded += OnLoaded<Constant>;
            BaseData<int, MessageData>.FilePath = "00000000_System_Message";
            BaseData<int, MessageData>.OnLoaded += OnLoaded<MessageData>;
            BaseData<int, DisableWordName>.FilePath = "00000000_Disable_Words";
            BaseData<int, DisableWordName>.OnLoaded += OnLoaded<DisableWordName>;
            // DisableWord is pointed at the same file name as DisableWordName just above, so one
            // file is read into two tables with different row types.
            BaseData<int, DisableWord>.FilePath = "00000000_Disable_Words";
            BaseData<int, DisableWord>.OnLoaded += OnLoaded<DisableWord>;
            BaseData<string, UnicodeRule>.FilePath = "unicode_rule";
            BaseData<string, UnicodeRule>.OnLoaded += OnLoaded<UnicodeRule>;            
            BaseData<string, MapSize>.FilePath = "00000000_MapSize";
            BaseData<string, MapSize>.OnLoaded += OnLoaded<MapSize>;
            BaseData<int, CalendarData>.FilePath = "00000000_System_Calendar";
            BaseData<int, CalendarData>.OnLoaded += OnLoaded<CalendarData>;
            BaseData<int, DramaCueData>.FilePath = "00000000_System_Prompt";
            BaseData<int, DramaCueData>.OnLoaded += OnLoaded<DramaCueData>;
            BaseData<int, EventListTabData>.FilePath = "00000000_Event_List_Tab";
            BaseData<int, EventListTabData>.OnLoaded += OnLoaded<EventListTabData>;
            BaseData<int, NavigationMap>.FilePath = "00000000_Navigation";
            BaseData<int, NavigationMap>.OnLoaded += OnLoaded<NavigationMap>;

            // From here on the registrations are grouped by the numeric prefix of each file name.
            // The order of registration does not decide the order of loading, which
            // LoadAllAttributes sets.
            BaseData<int, CharAttrMainData>.FilePath = "00000100_Character_Main_Data";
            BaseData<int, CharAttrMainData>.OnLoaded += OnLoaded<CharAttrMainData>;
            BaseData<int, EMotion>.FilePath = "00000100_Character_EmotionList";
            BaseData<int, EMotion>.OnLoaded += OnLoaded<EMotion>;
            BaseData<int, PlayerExpData>.FilePath = "00000100_Character_Exp_Data";
            BaseData<int, PlayerExpData>.OnLoaded += OnLoaded<PlayerExpData>;
            BaseData<int, CourseData>.FilePath = "00000200_Character_Curriculum";
            BaseData<int, CourseData>.OnLoaded += OnLoaded<CourseData>;
            BaseData<int, CharacterMastery>.FilePath = "00000200_Character_Mastery";
            BaseData<int, CharacterMastery>.OnLoaded += OnLoaded<CharacterMastery>;
            BaseData<int, ExmemoryGroupData>.FilePath = "00000300_Character_Exmemory";
            BaseData<int, ExmemoryGroupData>.OnLoaded += OnLoaded<ExmemoryGroupData>;
            BaseData<string, BaitoData>.FilePath = "00000400_Character_Parttime";
            BaseData<string, BaitoData>.OnLoaded += OnLoaded<BaitoData>;

            BaseData<int, SkillDamageData>.FilePath = "10000000_Skill_Damage";
            BaseData<int, SkillDamageData>.OnLoaded += OnLoaded<SkillDamageData>;
            BaseData<int, SkillMainData>.FilePath = "10000000_Skill_Main";
            BaseData<int, SkillMainData>.OnLoaded += OnLoaded<SkillMainData>;
            BaseData<int, SkillGroupData>.FilePath = "10000000_Skill_Group";
            BaseData<int, SkillGroupData>.OnLoaded += OnLoaded<SkillGroupData>;
            BaseData<int, SkillLearnData>.FilePath = "10000000_Skill_Learn";
            BaseData<int, SkillLearnData>.OnLoaded += OnLoaded<SkillLearnData>;

            BaseData<int, BuffMainData>.FilePath = "10300000_Buff_Main";
            BaseData<int, BuffMainData>.OnLoaded += OnLoaded<BuffMainData>;

            BaseData<int, AwakeUpgradeData>.FilePath = "10400000_Awake";
            BaseData<int, AwakeUpgradeData>.OnLoaded += OnLoaded<AwakeUpgradeData>;
            BaseData<int, AwakeGroupData>.FilePath = "10500000_AwakeGroup";
            BaseData<int, AwakeGroupData>.OnLoaded += OnLoaded<AwakeGroupData>;
            BaseData<int, SaviorModData>.FilePath = "10600000_SaviorMod";
            BaseData<int, SaviorModData>.OnLoaded += OnLoaded<SaviorModData>;

            BaseData<int, UnUsableItemData>.FilePath = "20000000_Unusable_Main";
            BaseData<int, UnUsableItemData>.OnLoaded += OnLoaded<UnUsableItemData>;
            BaseData<int, UsableItemData>.FilePath = "20000000_Usable_Main";
            BaseData<int, UsableItemData>.OnLoaded += OnLoaded<UsableItemData>;
            BaseData<int, ManufactureData>.FilePath = "20000000_Manufacture";
            BaseData<int, ManufactureData>.OnLoaded += OnLoaded<ManufactureData>;

            BaseData<int, EquipExpData>.FilePath = "20000000_Accessory_Exp";
            BaseData<int, EquipExpData>.OnLoaded += OnLoaded<EquipExpData>;
            BaseData<int, EnchantData>.FilePath = "20000000_Enchant_Ability";
            BaseData<int, EnchantData>.OnLoaded += OnLoaded<EnchantData>;
            BaseData<int, EnchantGroup>.FilePath = "20000000_Enchant_Group";
            BaseData<int, EnchantGroup>.OnLoaded += OnLoaded<EnchantGroup>;
            BaseData<int, EnhanceGroupData>.FilePath = "20000000_Strengthening Group";
            BaseData<int, EnhanceGroupData>.OnLoaded += OnLoaded<EnhanceGroupData>;
            BaseData<int, ReforgeData>.FilePath = "20000000_Recast_probability";
            BaseData<int, ReforgeData>.OnLoaded += OnLoaded<ReforgeData>;
            BaseData<int, EnhanceAbility>.FilePath = "20000000_Saber_Accessory";
            BaseData<int, EnhanceAbility>.OnLoaded += OnLoaded<EnhanceAbility>;
            BaseData<int, EquipData>.FilePath = "20010000_Accessory_Main";
            BaseData<int, EquipData>.OnLoaded += OnLoaded<EquipData>;

            BaseData<int, EggTable>.FilePath = "20900000_Capsule";
            BaseData<int, EggTable>.OnLoaded += OnLoaded<EggTable>;

            BaseData<int, DailyQuestData>.FilePath = "30000000_Mission_Active";
            BaseData<int, DailyQuestData>.OnLoaded += OnLoaded<DailyQuestData>;
            
            BaseData<int, MissionElement>.FilePath = "30000000_Mission_Element";
            BaseData<int, MissionElement>.OnLoaded += OnLoaded<MissionElement>;
            
            // The scene, mission, NPC-map and order-set tables registered in this stretch are
            // loaded by LoadSceneAttributes, not by the main list in LoadAllAttributes.
            BaseData<int, SceneElement>.FilePath = "40000000_Scene_Element";
            BaseData<int, SceneElement>.OnLoaded += OnLoaded<SceneElement>;
            BaseData<int, LoadingPageTipData>.FilePath = "40000000_loading_scene";
            BaseData<int, LoadingPageTipData>.OnLoaded += OnLoaded<LoadingPageTipData>;
            BaseData<int, SceneMain>.FilePath = "40100000_Scene_Main";
            BaseData<int, SceneMain>.OnLoaded += OnLoaded<SceneMain>;
            BaseData<int, SceneResult>.FilePath = "40100000_Result";
            BaseData<int, SceneResult>.OnLoaded += OnLoaded<SceneResult>;
            BaseData<int, SceneOrderSet>.FilePath = "40100000_Scene_Order_Set";
            BaseData<int, SceneOrderSet>.OnLoaded += OnLoaded<SceneOrderSet>;

            BaseData<int, SceneGroup>.FilePath = "40900000_Scene_Group";
            BaseData<int, SceneGroup>.OnLoaded += OnLoaded<SceneGroup>;
            
            BaseData<int, MobMainData>.FilePath = "50000000_NPC_Main";
            BaseData<int, MobMainData>.OnLoaded += OnLoaded<MobMainData>;

            BaseData<int, NPCMapData>.FilePath = "50000001_NPC_Map";
            BaseData<int, NPCMapData>.OnLoaded += OnLoaded<NPCMapData>;

            // MobOrderSet's file name has a 42000000 prefix, while those around it use 40 and 50.
            // Registration order does not depend on that prefix.
            BaseData<int, MobOrderSet>.FilePath = "42000000_Mob_Order_Set";
            BaseData<int, MobOrderSet>.OnLoaded += OnLoaded<MobOrderSet>;

            BaseData<int, InteractiveOrderSet>.FilePath = "43000000_InteractiveObject";
            BaseData<int, InteractiveOrderSet>.OnLoaded += OnLoaded<InteractiveOrderSet>;
            BaseData<int, NPCInteractionUnitData>.FilePath = "43100000_ShowObject";
            BaseData<int, NPCInteractionUnitData>.OnLoaded += OnLoaded<NPCInteractionUnitData>;

            BaseData<int, DramaActorData>.FilePath = "50950000_Drama_actor";
            BaseData<int, DramaActorData>.OnLoaded += OnLoaded<DramaActorData>;

            BaseData<int, CameraShakeData>.FilePath = "61000000_Screenshake";
            BaseData<int, CameraShakeData>.OnLoaded += OnLoaded<CameraShakeData>;
            BaseData<int, AvatarGroupData>.FilePath = "60400000_Avatar_List";
            BaseData<int, AvatarGroupData>.OnLoaded += OnLoaded<AvatarGroupData>;
            BaseData<string, Icontable>.FilePath = "60600000_Icon";
            BaseData<string, Icontable>.OnLoaded += OnLoaded<Icontable>;
            BaseData<int, WeaponEffectData>.FilePath = "61100000_Weapone_SE";
            BaseData<int, WeaponEffectData>.OnLoaded += OnLoaded<WeaponEffectData>;
            BaseData<int, AvatarLinkGroupData>.FilePath = "60700000_Avatar_Link";
            BaseData<int, AvatarLinkGroupData>.OnLoaded += OnLoaded<AvatarLinkGroupData>;

            BaseData<int, ShaderData>.FilePath = "60800000_Shader";
            BaseData<int, ShaderData>.OnLoaded += OnLoaded<ShaderData>;

            BaseData<string, DiamondTable>.FilePath = "70000000_Purchase";
            BaseData<string, DiamondTable>.OnLoaded += OnLoaded<DiamondTable>;
            BaseData<int, BannerData>.FilePath = "70000000_Banner";
            BaseData<int, BannerData>.OnLoaded += OnLoaded<BannerData>;
            BaseData<int, MallTable>.FilePath = "70000000_Shoppingmall";
            BaseData<int, MallTable>.OnLoaded += OnLoaded<MallTable>;
            BaseData<string, ShoppingFilter>.FilePath = "70000000_shopping_filter";
            BaseData<string, ShoppingFilter>.OnLoaded += OnLoaded<ShoppingFilter>;
            BaseData<int, GachaPlayData>.FilePath = "70000000_Gacha_Play";
            BaseData<int, GachaPlayData>.OnLoaded += OnLoaded<GachaPlayData>;
            BaseData<int, MissionReward>.FilePath = "70000000_Mission_Reward";
            BaseData<int, MissionReward>.OnLoaded += OnLoaded<MissionReward>;
            BaseData<int, StoreData>.FilePath = "70000000_Shop";
            BaseData<int, StoreData>.OnLoaded += OnLoaded<StoreData>;
            BaseData<int, DramaGroupData>.FilePath = "91000000_Drama";
            BaseData<int, DramaGroupData>.OnLoaded += OnLoaded<DramaGroupData>;
            // This file name is spelled "Rewarsd". It has to match the data file name exactly as
            // the loader looks it up.
            BaseData<int, LoginRewardData>.FilePath = "70000000_Login_Rewarsd";
            BaseData<int, LoginRewardData>.OnLoaded += OnLoaded<LoginRewardData>;
            BaseData<int, LoginPlay>.FilePath = "70000000_Login_Play";
            BaseData<int, LoginPlay>.OnLoaded += OnLoaded<LoginPlay>;

            BaseData<int, PromptTriggerData>.FilePath = "00000000_System_Trigger_Prompt";
            BaseData<int, PromptTriggerData>.OnLoaded += OnLoaded<PromptTriggerData>;

            BaseData<int, VoiceData>.FilePath = "00000500_Character_Voice_Number";
            BaseData<int, VoiceData>.OnLoaded += OnLoaded<VoiceData>;
            BaseData<int, NPCVoiceData>.FilePath = "00000500_Character_Voice_Table";
            BaseData<int, NPCVoiceData>.OnLoaded += OnLoaded<NPCVoiceData>;
            // 註冊載入完成後處理    
            BaseData<int, MapPreloadData>.FilePath = "MapPreloadData";
            BaseData<int, MapPreloadData>.OnLoaded += OnLoaded<MapPreloadData>;

            // The flag is set only after every registration has succeeded. If a line above throws,
            // it stays false, and the next entry point re-runs this method from the top, adding
            // again the handlers that were already added.
            _initialized = true;
        }

	/// <summary>
	/// ForceInit registers loader and tables without loading anything, so callers can later load
	/// individual tables themselves. Its resMode only takes effect on the first initialization.
	/// </summary>
	public static void ForceInit(ResourceModeType resMode){
	    if(!_initialized){
		InitAttributesInfo(resMode);
	    }
	}


        /// <summary>
        /// The resMode passed in is used only if nothing has initialized yet. For example, if
        /// ForceInit(Resource) ran earlier, a later LoadAllAttributes with another mode still uses
        /// ClientFileLoaderFromResource.
        /// </summary>
        public static void LoadAllAttributes(ResourceModeType resMode){
	    if(!_initialized){
		InitAttributesInfo(resMode);
	    }
            // The tables load one at a time in this listed order, and each Load call reads the
            // file set as FilePath in InitAttributesInfo through the registered loader.
            BaseData<int, LoadingPageTipData>.Load();
            BaseData<int, RpPresentGroupData>.Load();
            BaseData<int, SystemRewardData>.Load();
            BaseData<int, MobAttributeData>.Load();
            BaseData<string, EffectListAttributeData>.Load();
            BaseData<int, SkillMainData>.Load();
            BaseData<int, SkillGroupData>.Load();
            BaseData<int, SkillDamageData>.Load();
            BaseData<int, BuffMainData>.Load();
            BaseData<int, ItemFilterData>.Load();
            BaseData<int, AwakeUpgradeData>.Load();
            BaseData<int, AwakeGroupData>.Load();
            BaseData<int, SaviorModData>.Load();
            BaseData<int, DramaCueData>.Load();
	    BaseData<int, UnUsableItemData>.Load();
	    BaseData<int, UsableItemData>.Load();
	    BaseData<int, EquipData>.Load();
	    BaseData<int, EnchantData>.Load();
	    BaseData<int, EnchantGroup>.Load();
	    BaseData<int, EnhanceGroupData>.Load();
	    BaseData<int, ReforgeData>.Load();
	    BaseData<int, EquipExpData>.Load();
	    BaseData<int, BannerData>.Load();
	    // These calls use the same BaseData<int, T> types configured above. The spacing inside the
	    // angle brackets makes no difference.
	    BaseData<int,ExmemoryGroupData>.Load();
	    BaseData<int,ManufactureData>.Load();
	    BaseData<int, CronJobData>.Load();
	    BaseData<int, AvatarGroupData>.Load();
	    BaseData<int, AvatarLinkGroupData>.Load();
	    BaseData<int, WeaponEffectData>.Load();
	    BaseData<int, EnhanceAbility>.Load();
            BaseData<int, DramaGroupData>.Load();
	    BaseData<int, DramaActorData>.Load();
	    BaseData<int,CameraShakeData>.Load();
	    BaseData<int,SkillLearnData>.Load();
	    BaseData<int,StoreData>.Load();
	    BaseData<int,PlayerExpData>.Load();
	    BaseData<int,CourseData>.Load();
	    BaseData<int,CharacterMastery>.Load();
	    BaseData<int,MessageData>.Load();
	    BaseData<int,CharAttrMainData>.Load();
	    BaseData<string,Constant>.Load();
            BaseData<string, Icontable>.Load();
	    BaseData<int,EMotion>.Load();
	    BaseData<int,DisableWordName>.Load();
	    BaseData<int,DisableWord>.Load();
	    BaseData<string, UnicodeRule>.Load();
	    BaseData<int, EggTable>.Load();
	    BaseData<string, DiamondTable>.Load();
            BaseData<int, CalendarData>.Load();
            BaseData<int, EventListTabData>.Load();
            BaseData<int, NavigationMap>.Load();
            BaseData<string, BaitoData >.Load();
            BaseData<int, DailyQuestData>.Load();
            BaseData<string, MapSize>.Load();
            BaseData<int, MallTable>.Load();
            BaseData<string, ShoppingFilter>.Load();
            BaseData<int, ShaderData>.Load();
            BaseData<int, PromptTriggerData>.Load();
	    // MapPreloadData is the table registered after the "註冊載入完成後處理" comment, and it loads here
	    // among the other tables.
	    BaseData<int, MapPreloadData>.Load();
            BaseData<int, GachaPlayData>.Load(); 
            BaseData<int, LoginRewardData>.Load();
            BaseData<int, LoginPlay>.Load();
            BaseData<int, NPCInteractionUnitData>.Load();
            BaseData<int, VoiceData>.Load();
            BaseData<int, NPCVoiceData>.Load();
	    // 載入Scene資料
	    LoadSceneAttributes();

	    // This call must follow LoadSceneAttributes, because it reads the Data of SceneMain,
	    // SceneOrderSet, SceneGroup and SceneElement. If those were empty, every lookup would be
	    // skipped and no SceneMainID would be written.
	    SetSceneMainIDInSceneElement();
	}
	/// <summary>
	/// This overload takes the mode from ConfigManager.ResourceMode and otherwise behaves exactly
	/// like the one above.
	/// </summary>
	public static void LoadAllAttributes(){
	    LoadAllAttributes(ConfigManager.ResourceMode);
	}
	/// <summary>
	/// This method can be called alone to load only the scene-related tables. Unlike
	/// LoadAllAttributes, it does not follow up with SetSceneMainIDInSceneElement. If it
	/// initializes, it uses ConfigManager.ResourceMode.
	/// </summary>
	public static void LoadSceneAttributes(){
	    if(!_initialized){
		InitAttributesInfo(ConfigManager.ResourceMode);
	    }
	    // SceneMain loads first, but nothing in this method reads one table while loading another.
	    // The links between these tables are made afterwards by SetSceneMainIDInSceneElement.
	    BaseData<int, SceneMain>.Load();
	    BaseData<int, SceneElement>.Load();
	    BaseData<int, SceneGroup>.Load();
	    BaseData<int, SceneOrderSet>.Load();
	    BaseData<int, SceneResult>.Load();
	    BaseData<int, MissionElement>.Load();
	    BaseData<int, MissionReward>.Load();
	    BaseData<int, MobMainData>.Load();
	    BaseData<int, NPCMapData>.Load();
	    BaseData<int, MobOrderSet>.Load();
	    BaseData<int, InteractiveOrderSet>.Load();
	}

        /// <summary>
        /// 單一檔案讀取完成事件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static void OnLoaded<T>() {
        }

        public static void InGameCameraDataLoaded() {
        }

        /// <summary>
        /// 將所屬的SceneMain ID寫入SceneElement
        /// </summary>
	static void SetSceneMainIDInSceneElement(){
	    // The loop enumerates SceneMain's keys but only changes SceneElement entries. The
	    // collection being enumerated is never altered while the loop runs.
	    foreach(int sceneMainID in BaseData<int, SceneMain>.Data.Keys){
		// SceneOrderSet is looked up with the SceneMain ID itself, so a scene with no order set
		// under the same key contributes nothing.
		if(!BaseData<int, SceneOrderSet>.Data.ContainsKey(sceneMainID)) continue;
		// LevelGroups holds SceneGroup keys. Each one leads to the samples of that group.
		foreach ( int levelGroup in BaseData<int, SceneOrderSet>.Data[sceneMainID].LevelGroups)
		{			
		    // A level group with no matching SceneGroup row is skipped rather than indexed, which
		    // avoids a missing-key lookup on Data.
		    if(!BaseData<int, SceneGroup>.Data.ContainsKey(levelGroup)) continue;
		    // Each RandomDataSample carries a SceneElementID. Every sample is visited, so all
		    // elements a group can pick from get linked, not only one.
		    foreach( SceneGroup.RandomDataSample sceneMap in BaseData<int, SceneGroup>.Data [levelGroup].RandomDataSamples)
		    {
			// A sample pointing at an element ID that is not in the SceneElement table is ignored,
			// and no entry is created for it.
			if(!BaseData<int, SceneElement>.Data.ContainsKey(sceneMap.SceneElementID)) continue;
			// The SceneMainID is written onto the SceneElement row already stored in the table.
			// Later readers of SceneElement Data see the link without any second lookup.
			BaseData<int, SceneElement>.Data[sceneMap.SceneElementID].SceneMainID = sceneMainID;
		    }
		}
	    }
	}
    
    }
}
