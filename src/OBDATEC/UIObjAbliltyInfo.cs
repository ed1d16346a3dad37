/*
 * Shows seven of the main player's final combat attributes: light and dark attack and defence,
 * move speed, cast speed and avoid distance. Each value sits beside a localized label, and all are
 * read again each time the object turns on.
 */
namespace OBDATEC
{
    using UnityEngine;
    using OBDATEC.ClientPlugin;

    public class UIObjAbliltyInfo : UIObject
    {
        public AbilityDisplayer LightAtk;
        public AbilityDisplayer DarkAtk;
        public AbilityDisplayer MoveSpeed;
        public AbilityDisplayer LightDef;
        public AbilityDisplayer DarkDef;
        public AbilityDisplayer CastSpeed;
        public AbilityDisplayer AvoidDist;

        public void Refresh()
        {
            PlayerInfo info = (PlayerInfo)MainPlayerInfoComponent.Current.Info;
            CombatData comdata = info.CombatInfo;
            string data = string.Empty;
            foreach (string item in comdata.FinalAttrData.Keys)
            {
                data += item + ";";
            }

            // Each key must be present in FinalAttrData, since the indexer is used without a
            // check.
            this.LightAtk.Show(Localization.Get("148"), comdata.FinalAttrData["ATK_LIGHT"].ToString());
            this.DarkAtk.Show(Localization.Get("149"), comdata.FinalAttrData["ATK_DARK"].ToString());
            this.MoveSpeed.Show(Localization.Get("152"), comdata.FinalAttrData["MOVE_SPEED"].ToString());
            this.LightDef.Show(Localization.Get("150"), comdata.FinalAttrData["DEF_LIGHT"].ToString());
            this.DarkDef.Show(Localization.Get("151"), comdata.FinalAttrData["DEF_DARK"].ToString());
            this.CastSpeed.Show(Localization.Get("153"), comdata.FinalAttrData["CAST_SPEED"].ToString());
            this.AvoidDist.Show(Localization.Get("154"), comdata.FinalAttrData["AVOID_DIST"].ToString());
        }

        protected override void OnTurnOn()
        {
            Refresh();
        }

        protected override void OnTurnOff()
        {
        }
    }
}
