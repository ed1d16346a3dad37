using System.Collections.Generic;
using System.Linq;
using OBDATEC;
using OBDATEC.Common;
using Xunit;
using Zenlebex.Framework;

namespace Game.Tests
{
    [Collection("Tables")]
    public class DramaTests
    {
        [Fact]
        public void DramaTableGroupsCuesByDramaIDWithTheirParamsAndTime()
        {
            DataUtility.ForceInit(global::Common.ResourceModeType.Resource);
            BaseData.RegisterLoader(new ClientFileLoaderFromResource());
            DataUtility.LoadAllAttributes(global::Common.ResourceModeType.Resource);

            List<DramaData> cues = BaseData<int, DramaGroupData>.Data[1].Dramas;
            Assert.Equal(new[] { 1, 1, 1, 1, 2, 2, 3, 3, 3 }, cues.Select(c => c.DramaID).ToArray());
            Assert.Equal(DramaActionType.Speak, cues[3].Action);
            Assert.Equal(new[] { "DRAMA_1_LINE_1", "3" }, cues[3].Params);
            Assert.Equal(1.5f, cues[8].During);
            Assert.Equal("DramaActor_50000001", BaseData<int, DramaActorData>.Data[3].PrefabName);
        }

        [Fact]
        public void ColouredTextIsTypedACharacterAtATimeInItsColour()
        {
            List<string> pieces = new List<string>();
            DramaHelper.SetColorCode("a[ff0000]bc[-]d", pieces);
            Assert.Equal(new[] { "a", "[ff0000]b[-]", "[ff0000]c[-]", "d" }, pieces.ToArray());
        }
    }
}
