using System.Linq;
using CommonDefLibrary;
using Xunit;

namespace NorneNex.Tests
{
    public class CommonDefTests
    {
        [Fact]
        public void FileRevisionDependsOnManufacturer()
        {
            int other = MANID.SOLNEREX;
            int laser = (int)ManInfo.ICON_LASER;

            Assert.Equal(1135, SWCompVersion.GetSWRevChange(CompVersion.FILEPRESET, other));
            Assert.Equal(1068, SWCompVersion.GetSWRevChange(CompVersion.FILEPRESET, laser));
            Assert.Equal(1038, SWCompVersion.GetSWRevChange(CompVersion.FILESPEAKER, laser));
            Assert.Equal(1139, SWCompVersion.GetSWRevChange(CompVersion.FILEFW_wCONFIG, laser));
        }

        [Fact]
        public void FirmwareRevisionIsComparedWithRevChange()
        {
            uint old_fw = (uint)RevChange.HLMSG - 1;
            Assert.True(old_fw < CommonDef.GetFWRevChange(RevChange.HLMSG));
            Assert.False((uint)RevChange.POWERMANMSG_HL < CommonDef.GetFWRevChange(RevChange.HLMSG));
        }

        [Fact]
        public void ScrambledEntriesComeBackWhenTheWholeBlockIsUnscrambled()
        {
            // a container scrambles each 16-byte aligned entry on its own and unscrambles the whole data at once
            byte[] plain = Enumerable.Range(0, 4 + 48).Select(i => (byte)(i * 7 + 3)).ToArray();
            byte[] data = (byte[])plain.Clone();
            CommonDef.ForwardBits(data, 4, 16); CommonDef.ForwardBytes(data, 4, 16);
            CommonDef.ForwardBits(data, 20, 32); CommonDef.ForwardBytes(data, 20, 32);
            Assert.NotEqual(plain, data);

            CommonDef.ForwardBytes(data, 4, 48);
            ulong sum = CommonDef.ForwardBits(data, 4, 48);

            Assert.Equal(plain, data);
            Assert.Equal((ulong)plain.Skip(4).Sum(b => b), sum);
        }
    }
}
