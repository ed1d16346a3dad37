/*
 * Checks that a tab-separated table, fed through a registered loader, fills BaseData keyed by its
 * ID column, and that a reload by the data class's name replaces every row and fires OnLoaded
 * again.
 */
using OBDATEC.Common;
using Xunit;

namespace Game.Tests
{
    [Collection("Tables")]
    public class DataTableTests
    {
        [Fact]
        public void TableIsReadFromTabSeparatedTextAndReplacedOnReload()
        {
            TextLoader loader = new TextLoader();
            BaseData.RegisterLoader(loader);
            int loaded = 0;
            BaseData<string, CharSkillData>.FilePath = "CharSkill";
            BaseData<string, CharSkillData>.OnLoaded += () => loaded++;

            loader.Files["CharSkill"] = "ID\tType\tParam\tA\tB\nfire\t1\t7\t\t\nice\t2\t8\t\t\n";
            BaseData<string, CharSkillData>.Load();
            Assert.Equal(7, CharSkillData.Data["fire"].Param);
            Assert.Equal(2, CharSkillData.Data["ice"].Type);

            // This text uses CRLF line ends and drops fire and ice, so only wind may remain after
            // the reload.
            loader.Files["CharSkill"] = "ID\tType\tParam\tA\tB\r\nwind\t0\t9\t\t\r\n";
            BaseData.ReloadAttribute("CharSkillData");
            Assert.Equal(new[] { "wind" }, CharSkillData.Data.Keys);
            Assert.Equal(2, loaded);
        }
    }
}
