/*
 * Player profile panel with three tabs (Basic, Learning, Sub). Switching tabs tears down the
 * previous tab's content and activates the new one. OnTurnOn resets to Basic and fills in the
 * name, the guild (or a fallback text), class-dependent icons, the mood input and the level and
 * experience bar. The Basic tab also shows the class attack attribute, split into a base value and
 * a bonus. CurrentType is the shared state: each click handler ignores the tab already selected,
 * and OnDisablePrevAndEanbleCurrent reads it to decide what to tear down before overwriting it.
 */
using UnityEngine;
using System;

using Zenlebex.Framework;
using Zenlebex.Framework.Tools;
using OBDATEC.Protocol;
using OBDATEC.Common;
using OBDATEC.ClientPlugin;

namespace OBDATEC
{
    public partial class UIObjAbilityButton : UIObject
    {
        /// <summary>
        /// Tab ids. Their values index Status. Count means no tab, and the switch skips teardown
        /// for it.
        /// </summary>
        public enum Index
        {
            Basic,
            Learning,
            Sub,
            Count,
        }
        public Index CurrentType;
        public UILabel PlayerName;
        public UILabel GuildName;
        /// <summary>
        /// The light icon names are used for the Warrior class and the dark ones for every other
        /// class.
        /// </summary>
        [SerializeField]
        string _attackIconNameLight;
        [SerializeField]
        string _attackIconNameDark;
        [SerializeField]
        string _careerIconNameLight;
        [SerializeField]
        string _careerIconNameDark;

        public UISprite AttackIcon;
        public UISprite CareerIcon;
        public AbilityDisplayer LevelExpDisplayer;
        public AbilityDisplayerPlus AttackDisplayer;
        public UIProgressBar LevelExpBar;
        public UIInput MoodInput;

        public UIObjAbliltyInfoSeek Basic;
        public UIObjAbilityLearningSeek Learn;
        public UIObjAbilityPlusPage Sub;

        public GameObject Introduction;
        public GameObject Information;
        /// <summary>
        /// One object per tab, indexed by Index, so it needs at least three entries.
        /// </summary>
        public GameObject[] Status;

        public void OnClickBasic()
        {
            if (CurrentType == Index.Basic)
                return;

            OnDisablePrevAndEanbleCurrent(Index.Basic);
        }

        public void OnClickLearning()
        {
            if (CurrentType == Index.Learning)
                return;

            OnDisablePrevAndEanbleCurrent(Index.Learning);
        }

        public void OnClickSub()
        {
            if (CurrentType == Index.Sub)
                return;

            OnDisablePrevAndEanbleCurrent(Index.Sub);
        }

		protected override void OnTurnOn ()
		{
            // CurrentType is set to Basic first, so the teardown branch turns Basic off and the
            // enable branch turns it back on, giving a fresh start. Sub and Learn are turned off
            // on the next lines because that switch does not reach them.
            CurrentType = Index.Basic;
            OnDisablePrevAndEanbleCurrent(Index.Basic);
            Sub.TurnOff();
            Learn.OnTurnOff();

            PlayerName.text = CurrentPlayer.PlayerName;
            GuildName.text = string.IsNullOrEmpty(CurrentPlayer.GuildName) ? Localization.Get("1032") : CurrentPlayer.GuildName;
            CareerIcon.spriteName = (CurrentPlayer.PlayerClass == (int)PlayerClass.Warrior) ? _careerIconNameLight : _careerIconNameDark;
            AttackIcon.spriteName = (CurrentPlayer.PlayerClass == (int)PlayerClass.Warrior) ? _attackIconNameLight : _attackIconNameDark;
            MoodInput.value = CurrentPlayer.Mood;
            // The list is cleared before adding, so repeated turn-ons do not stack submit handlers
            // that would each send the RPC.
            MoodInput.onSubmit.Clear();
            MoodInput.onSubmit.Add(new EventDelegate(OnInputSubmit));

            SetExpInfomation();

            base.OnTurnOn();
		}

        protected override void OnTurnOff()
        {
            Basic.OnTurnOff();
            Learn.OnTurnOff();
            Introduction.SetActive(false);

            base.OnTurnOff();
        }

        void OnInputSubmit()
        {
            CurrentPlayer.SendRPCEdit(MoodInput.value);
        }

        void SetCareerAttackInfo()
        {
            CombatData combatData = CurrentPlayer.CombatInfo;
            if (CharAttrMainData.DataDict.ContainsKey((int)CurrentPlayer.PlayerClass))
            {
                // The row is looked up by class and then by level. Only the class key is checked
                // by the ContainsKey test.
                CharAttrMainData attrMainData = CharAttrMainData.DataDict[(int)CurrentPlayer.PlayerClass][(int)CurrentPlayer.PlayerLevel];
                
                // Attribute key ATK_LIGHT for the Warrior class, ATK_DARK otherwise.
                UIObjAbliltyInfoSeek.Index attrIndex = CurrentPlayer.PlayerClass == (int)PlayerClass.Warrior ? UIObjAbliltyInfoSeek.Index.ATK_LIGHT : UIObjAbliltyInfoSeek.Index.ATK_DARK;
                string attrKey = attrIndex.ToString();
                string careerName = Localization.Get(CurrentPlayer.PlayerClass == (int)PlayerClass.Warrior ? "148" : "149");
                float finalAttr = combatData.FinalAttrData[attrKey];
                float oriAttr = attrMainData.CombatAttrData[attrKey];
                // The bonus is the final value minus the base value. For example, final 130 and
                // base 100 show "+30". A negative bonus keeps its own minus sign, and zero shows
                // "0" with no symbol.
                float extraAttr = finalAttr - oriAttr;
                string symbol = extraAttr > 0 ? "+" : string.Empty;

                string oriAttrString = oriAttr.ToString();
                string extraAttrString = symbol + extraAttr.ToString();

                AttackDisplayer.Show(careerName, oriAttrString, extraAttrString);
            }
        }

        void SetExpInfomation()
        {
            CombatData combatData = CurrentPlayer.CombatInfo;
            // A missing row for the next level is treated as the level cap, which falls through to
            // the "Max" display below.
            if (PlayerExpData.DataDict.ContainsKey((int)CurrentPlayer.PlayerLevel + 1))
            {
                PlayerExpData levelExpData = PlayerExpData.DataDict[(int)CurrentPlayer.PlayerLevel + 1];
                long curExp = (long)CurrentPlayer.GetCurPropVal("Exp");
                // The denominator shown and used for the bar is the Level field of the next
                // level's row.
                long nextLvExp = levelExpData.Level;

                LevelExpDisplayer.Show("LV." + CurrentPlayer.PlayerLevel, "EXP:" + curExp + "/" + nextLvExp);

                float fCurrLvExp = (float)curExp;
                float fNextLvExp = (float)nextLvExp;
                // The progress value guards the zero case. For example, 300 / 1200 gives 0.25, and
                // a denominator of 0 gives 0.
                float progress = nextLvExp > 0 ? ( fCurrLvExp / fNextLvExp) : 0;
                LevelExpBar.value = progress;

                return;
            }

            // At the cap the text ends in "Max" and the bar is shown full.
            LevelExpDisplayer.Show("LV." + CurrentPlayer.PlayerLevel, "EXP:" + CurrentPlayer.GetCurPropVal("Exp") + "/" + "Max");
            LevelExpBar.value = 1;
        }

        void OnDisablePrevAndEanbleCurrent(Index current)
        {
            // Count means no tab is active, so there is nothing to tear down.
            if (CurrentType != Index.Count)
            {
                switch (CurrentType)
                {
                    case Index.Basic:
                        Information.SetActive(false);
                        Introduction.SetActive(false);
                        Basic.OnTurnOff();
                        break;
                    case Index.Learning:
                        Information.SetActive(false);
                        Learn.OnTurnOff();
                        break;
                    case Index.Sub:
                        Sub.TurnOff();
                        break;
                }
            }

            CurrentType = current;
            // The new tab's Status object is activated before its content is turned on.
            Status[(int)CurrentType].SetActive(true);

            switch (CurrentType)
            {
                case Index.Basic:
                    Information.SetActive(true);
                    Introduction.SetActive(true);
                    Basic.OnTurnOn();
                    SetCareerAttackInfo();
                    break; ;
                case Index.Learning:
                    Information.SetActive(true);
                    Learn.OnTurnOn();
                    break;
                case Index.Sub:
                    Information.SetActive(false);
                    Sub.TurnOn();
                    break;
            }
        }
    }
}
