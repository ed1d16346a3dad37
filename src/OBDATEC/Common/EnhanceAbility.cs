/*
 * Loads three lookup tables from text data. Each one passes TxtFileParser.Parse a row callback and
 * the expected column count. EnhanceAbility rows go into a private static dictionary, keyed by a
 * concatenated string and read back with GetInstance. DiamondChangeData and BannerData rows go
 * into the inherited static Data map, keyed by diamond number and page ID. Each row parser builds
 * a new object for every row instead of filling the instance it runs on.
 */
using System.Collections.Generic;
using System.IO;
using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
  public class EnhanceAbility : BaseData<int, EnhanceAbility>
  {
    /// <summary>
    /// 資料檔案欄位定義
    /// </summary>
    private enum ColumnIndex
    {
      Career  = 0,  //職業(1:鐵衛,2:破魔,3:聖殿) 
      KindOfAccessory, //部位(1:頭,2:武器,3:右手,4:身體,5:鞋,6:背) 
      Quality, //品質(1~6:N,R,SR,SSR,SP,XSR)
      EnhanceLevel, //強化等級(1~55)

      HP_MAX, //HP上限
      SP_MAX, //SP上限
      ATK_BOSS_BONUS, //魔王加成
      ATK_LIGHT, //光屬性攻擊
      ATK_DARK, //闇屬性攻擊
      DEF_LIGHT, //光屬性防禦
      DEF_DARK, //闇屬性防禦
      CRITICAL, //完全論破(爆擊)
      RESILIENCE, //謾罵抵抗(爆擊抵抗)
      CRITICAL_DAMAGE, //完全攻略(爆擊傷害)
      HP_RECOVER, //恢復活力(回復HP)
      SP_RECOVER, //恢復知性(回復SP)
      DAMAGE_REDUCE, //傷害減免

      Count,
    }

    //key:career+kindOfAccessory+quality+enhanceLevel
    private static Dictionary<string, EnhanceAbility> _abilityTable = new Dictionary<string, EnhanceAbility>();

    public int Level { get; private set; }
    public Dictionary<string, float> EnhanceAttrTable { get; private set; }

    /// <summary>
    /// Builds the key the same way UnitParser does, and returns null when no row has that key.
    /// </summary>
    public static EnhanceAbility GetInstance(int career, int accessoryKind, int accessoryQuality, int enhanceLevel)
    {
      string strCareer = career.ToString();
      string strAccessoryKind = accessoryKind.ToString();
      string strAccessoryQuality = accessoryQuality.ToString();
      string strEnhanceLevel = enhanceLevel.ToString();

      string strKey = strCareer + strAccessoryKind + strAccessoryQuality + strEnhanceLevel;

      return _abilityTable.ContainsKey(strKey) ? _abilityTable[strKey] : null;
    }

    protected override void FileParser(Stream streamData)
    {
      if (streamData == null)
      {
        CommonLogger.Error("[EnhanceAbility.FileParser] Stream is Null");
      }

      _abilityTable.Clear();
      TxtFileParser.Parse(streamData, 1, UnitParser, (int)ColumnIndex.Count, false);
    }

    protected void UnitParser(string[] data)
    {
      string strCareer = data[(int)ColumnIndex.Career];
      string strAccessoryKind = data[(int)ColumnIndex.KindOfAccessory];
      string strAccessoryQuality = data[(int)ColumnIndex.Quality];
      string strEnhanceLevel = data[(int)ColumnIndex.EnhanceLevel];

      string strKey = strCareer + strAccessoryKind + strAccessoryQuality + strEnhanceLevel;
      Dictionary<string, float> dicEnhanceAttrTable = new Dictionary<string, float>();

      int startCnt = (int)ColumnIndex.HP_MAX;
      int endCnt = (int)ColumnIndex.Count;
      // Walks every ColumnIndex value but keeps only the stat columns, from HP_MAX up to but not
      // including Count. Each row therefore gives 13 entries keyed by enum name, such as "HP_MAX".
      foreach (ColumnIndex ci in ((ColumnIndex[])System.Enum.GetValues(typeof(ColumnIndex))))
      {
        int index = (int)ci;
        if (index < startCnt || index == endCnt)
        {
          continue;
        }

        dicEnhanceAttrTable[ci.ToString()] = float.Parse(data[index]);
      }

      EnhanceAbility ability = new EnhanceAbility();
      ability.Level = int.Parse(strEnhanceLevel);
      ability.EnhanceAttrTable = dicEnhanceAttrTable;
      // When two rows share a key, the first row stays and later rows are dropped.
      if (!_abilityTable.ContainsKey(strKey))
      {
        _abilityTable.Add(strKey, ability);
      }
    }
  }

  public class DiamondChangeData : BaseData<int, DiamondChangeData>
  {
    /// <summary>
    /// These values double as column positions and as offsets within a pair, so DiamondNumber and
    /// ChangeItemId are both 0, and ChangeItemIndex and ChangeItemcount are both 1.
    /// </summary>
    public enum DiamondChangeDataType
    {
      DiamondNumber = 0,  //轉換的鑽石數量

      ChangeItemIndex = 1,//可轉換獲得的東西的記錄開始位置

      ChangeItemId = 0,//物品的ID或者金幣的類型的ID
      ChangeItemcount = 1,//獲得的物品或着金幣的數量

      ChangeItemParamCount = 2,//每個可以獲得的東西的參數位置包含物品/金幣的ID,數量
      ChangeItemTotal = 5,//可以轉換的東西的數量（物品+金幣）

      BeforeEnd = 10,//分割物品數據和金幣參數

      ChangeItemDataCount = 11,//每一行的參數位置
    }

    public class ChangeData
    {
      public int ID { get; set; }
      public int Count { get; set; }
    }

    public int DiamondNumber { get; private set; }
    public List<ChangeData> ChangeItems = new List<ChangeData>();
    public List<ChangeData> ChangeCoins = new List<ChangeData>();

    protected override void FileParser(Stream streamData)
    {
      if (streamData == null)
      {
        CommonLogger.Error("[GachaPlayData.FileParser] Stream is Null");
      }

      TxtFileParser.Parse(streamData, 1, UnitParser, (int)DiamondChangeDataType.ChangeItemDataCount, false);
    }

    protected void UnitParser(string[] data)
    {
      DiamondChangeData d = new DiamondChangeData();

      d.DiamondNumber = int.Parse(data[(int)DiamondChangeDataType.DiamondNumber]);
      // Reads up to five (ID, count) pairs in columns 1-2, 3-4 and so on up to 9-10. paramCount is
      // the ID column, so type 2 uses columns 5 and 6. A pair is read only when the row has its
      // count column.
      for (int type = 0; type < (int)DiamondChangeDataType.ChangeItemTotal; type++)
      {
        int paramCount = type * 2 + 1;
        if (data.Length > paramCount + 1)
        {
          int ItemId = int.Parse(data[paramCount]);
          ChangeData tmpData;

          // IDs up to 10000 (BeforeEnd times 1000) go to ChangeCoins, and larger IDs go to
          // ChangeItems. An ID of 0 is not stored.
          if (ItemId <= (int)DiamondChangeDataType.BeforeEnd * 1000)
          {
            tmpData = new ChangeData();
            tmpData.ID = ItemId;
            tmpData.Count = int.Parse(data[paramCount + 1]);
            if (ItemId != 0)
              d.ChangeCoins.Add(tmpData);
          }
          else
          {
            tmpData = new ChangeData();
            tmpData.ID = ItemId;
            tmpData.Count = int.Parse(data[paramCount + 1]);
            if (ItemId != 0)
              d.ChangeItems.Add(tmpData);
          }
        }
      }

      // The row is stored under DiamondNumber, without first checking whether that key already
      // exists.
      DiamondChangeData.Data.Add(d.DiamondNumber, d);
    }
  }

  public class BannerDataSet
  {
    public string BannerTextureName { get; set; }
    public int ActionType { get; set; }
    public string ActionGoal { get; set; }
  }

  public class BannerData : BaseData<int, BannerData>
  {
    /// <summary>
    /// Like the diamond enum, these values mix column positions (PageID, TextureIndex) with offsets
    /// inside a three-column group (TextureName, ActionType, ActionGoal).
    /// </summary>
    private enum BannerDataType
    {
      PageID = 0,//頁ID

      TextureIndex = 1,//圖片的記錄開始位置

      TextureName = 0,//圖片名
      ActionType = 1,//事件類型
      ActionGoal = 2,//事件目標

      TextureCountPerPage = 3,//每一頁的圖片的數量

      ActionTypeCount = 21,//事件類型

      BannerActiionCount = 7,//所有的可以獲得的圖片的數量

      ActionCount = 3,//每頁事件類型和對應的參數的數量

      BannerDataCount = 22,//每一行的參數位置
    }

    public List<BannerDataSet> DataSetList = new List<BannerDataSet>();
    public int PageID { get; private set; }
    public int TextureCount { get; private set; }

    protected override void FileParser(Stream streamData)
    {
      if (streamData == null)
      {
        CommonLogger.Error("[BannerData.FileParser] Stream is Null");
      }

      TxtFileParser.Parse(streamData, 1, UnitParser, (int)BannerDataType.BannerDataCount, false);
    }

    protected void UnitParser(string[] data)
    {
      BannerData d = new BannerData();

      d.PageID = int.Parse(data[(int)BannerDataType.PageID]);
      // Reads up to seven groups of name, action type and goal, starting at column 1. For example,
      // type 2 uses columns 7 to 9. A group is read only when its goal column exists.
      for (int type = 0; type < (int)BannerDataType.BannerActiionCount; type++)
      {
        int paramCount = type * (int)BannerDataType.ActionCount + (int)BannerDataType.TextureIndex;
        if (data.Length > paramCount + (int)BannerDataType.ActionGoal)
        {
          string textureName = data[paramCount];
          // A texture name of "0" ends the page, and the remaining groups on the row are skipped.
          if (textureName == ((int)BannerDataType.PageID).ToString())
          {
            break;
          }

          BannerDataSet sigleData = new BannerDataSet();
          BannerActionType acType = (BannerActionType)(int.Parse(data[paramCount + (int)BannerDataType.ActionType]));
          string acGoal = (data[paramCount + (int)BannerDataType.ActionGoal]);
          sigleData.BannerTextureName = textureName;
          sigleData.ActionType = (int)acType;
          sigleData.ActionGoal = acGoal;
          d.DataSetList.Add(sigleData);
        }
      }

      d.TextureCount = d.DataSetList.Count;
      // Only the first row for each page ID is kept.
      if (!BannerData.Data.ContainsKey(d.PageID))
      {
        BannerData.Data.Add(d.PageID, d);
      }
    }
  }
}
