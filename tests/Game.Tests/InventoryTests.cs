using System.Collections;
using OBDATEC;
using OBDATEC.Protocol;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The backpack's item model: the items the server sends (ItemCodec) and the slots and lists
    /// of the backpack container.
    /// </summary>
    public class InventoryTests
    {
        [Fact]
        public void CodecReadsAWornEquipWithItsEnchantsAndAStack()
        {
            Equip equip = ItemCodec.Decode("{\"Type\":1,\"ItemID\":20010001,\"GetTime\":5247073869855161088,\"EnhanceLevel\":3,\"ReforgeNum\":1,"
                + "\"EquipingPos\":[\"AccNeck\"],\"Enchants\":[[7,2]]}", ItemCodecType.JSON) as Equip;
            Item potion = ItemCodec.Decode("{\"Type\":2,\"ItemID\":20100001,\"Stack\":4,\"Bind\":true}", ItemCodecType.JSON) as Item;

            Assert.True(equip.IsEquiping());
            Assert.Equal(3, equip.EnhanceLevel);
            Assert.Equal(5247073869855161088L, equip.ItemGetTime);
            Assert.Equal(7, equip.EnchantOnEquipData[0].EnchantID);
            Assert.Equal(2, equip.EnchantOnEquipData[0].EnchantLV);
            Assert.Equal(1, equip.GetItemNum());
            Assert.Equal(4, potion.GetItemNum());
            Assert.True(potion.IsBind());
        }

        [Theory]
        [InlineData("{\"Type\":9,\"ItemID\":1}")]
        [InlineData("{\"ItemID\":1}")]
        [InlineData("not json")]
        [InlineData("")]
        public void CodecGivesNullForWhatIsNoItem(string data)
        {
            Assert.Null(ItemCodec.Decode(data, ItemCodecType.JSON));
        }

        [Fact]
        public void CodecReadsOnlyTheJsonForm()
        {
            Assert.Null(ItemCodec.Decode("{\"Type\":2,\"ItemID\":1}", ItemCodecType.Client));
        }

        [Fact]
        public void BackpackSlotsAndFilteredLists()
        {
            BackpackContainer backpack = new BackpackContainer();
            backpack.Init("BackPack");
            backpack.MaxSize = 3;
            Equip equip = new Equip { ItemID = 20010001 };
            backpack.Add(new Item { ItemID = 20100001, StackNum = 2 }, 2);
            backpack.Add(equip, 0);
            backpack.Add(new UnUsableltem { ItemID = 20200001, StackNum = 1 }, 1);
            backpack.Add(new Item { ItemID = 20100001, StackNum = 5 }, 2);

            Assert.Equal(3, backpack.CurItemCount);
            Assert.False(backpack.HasEmptySpace());
            Assert.Equal("BackPack", equip.Container.ContainerName);
            Assert.Equal(0, equip.Container.ContainerPos);
            Assert.Equal(5, backpack.GetItem(2).GetItemNum());
            Assert.Equal(new ArrayList { equip }, backpack.GetItemList(ItemFilterType.Decoration));
            Assert.Single(backpack.GetItemList(ItemFilterType.Usable));
            Assert.Empty(backpack.GetItemList(ItemFilterType.Avatar));

            backpack.Remove(1);
            Assert.Null(backpack.GetItem(1));
            Assert.True(backpack.HasEmptySpace());
            Assert.Equal(2, backpack.GetItemList(ItemFilterType.All).Count);
        }
    }
}
