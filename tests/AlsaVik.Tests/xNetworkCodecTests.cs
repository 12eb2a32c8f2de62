using AlsaVik;
using Xunit;

namespace AlsaVik.Tests
{
    // xNetwork 의 Write*/Read* 필드 코덱 (xBitStream)
    public class xNetworkCodecTests
    {
        private static xBitStream WriteAll(uint id, ushort count, byte level, ulong account, uint stage, string name, xVector3 pos)
        {
            xBitStream bits = new xBitStream();
            xNetwork.WriteOrder(bits, xNetwork.eOrder.STAGE_USER_MOVE);
            xNetwork.WriteResult(bits, xNetwork.eResult.FAIL_STAGE_OUT);
            xNetwork.WriteFlag(bits, true);
            xNetwork.WriteString(bits, name);
            xNetwork.WritePort(bits, 65535);
            xNetwork.WriteClientId(bits, id);
            xNetwork.WriteClientCount(bits, count);
            xNetwork.WriteCharClass(bits, 4);
            xNetwork.WriteCharLevel(bits, level);
            xNetwork.WriteAccountId(bits, account);
            xNetwork.WriteChannelCount(bits, 128);
            xNetwork.WriteChannelId(bits, 127);
            xNetwork.WriteChannelUserCount(bits, 10000);
            xNetwork.WritePartyCount(bits, 1024);
            xNetwork.WritePartyId(bits, id);
            xNetwork.WritePartyUserCount(bits, 3);
            xNetwork.WriteStageCount(bits, 999);
            xNetwork.WriteStageId(bits, stage);
            xNetwork.WriteMonsterId(bits, 9999);
            xNetwork.WriteMonsterInfoId(bits, 99999);
            xNetwork.WriteTriggerId(bits, 999);
            xNetwork.WriteSkillId(bits, 9998);
            xNetwork.WriteItemId(bits, account);
            xNetwork.WriteItemInfoId(bits, 99999);
            xNetwork.WriteItemInfoIds(bits, new uint[] { 1, 99999, 5 });
            xNetwork.WriteStagePos(bits, pos);
            xNetwork.WriteDamage(bits, uint.MaxValue);
            xNetwork.WriteSkillTargetCount(bits, 10);
            xNetwork.WriteFlag(bits, false);
            return bits;
        }

        private static void ReadAll(xBitStream bits, uint id, ushort count, byte level, ulong account, uint stage, string name, xVector3 pos)
        {
            Assert.Equal(xNetwork.eOrder.STAGE_USER_MOVE, xNetwork.ReadOrder(bits));
            Assert.Equal(xNetwork.eResult.FAIL_STAGE_OUT, xNetwork.ReadResult(bits));
            Assert.True(xNetwork.ReadFlag(bits));
            Assert.Equal(name, xNetwork.ReadString(bits));
            Assert.Equal(65535, xNetwork.ReadPort(bits));
            Assert.Equal(id, xNetwork.ReadClientId(bits));
            Assert.Equal(count, xNetwork.ReadClientCount(bits));
            Assert.Equal(4, xNetwork.ReadCharClass(bits));
            Assert.Equal(level, xNetwork.ReadCharLevel(bits));
            Assert.Equal(account, xNetwork.ReadAccountId(bits));
            Assert.Equal(128, xNetwork.ReadChannelCount(bits));
            Assert.Equal(127, xNetwork.ReadChannelId(bits));
            Assert.Equal(10000, xNetwork.ReadChannelUserCount(bits));
            Assert.Equal(1024, xNetwork.ReadPartyCount(bits));
            Assert.Equal(id, xNetwork.ReadPartyId(bits));
            Assert.Equal(3, xNetwork.ReadPartyUserCount(bits));
            Assert.Equal(999, xNetwork.ReadStageCount(bits));
            Assert.Equal(stage, xNetwork.ReadStageId(bits));
            Assert.Equal(9999, xNetwork.ReadMonsterId(bits));
            Assert.Equal(99999u, xNetwork.ReadMonsterInfoId(bits));
            Assert.Equal(999, xNetwork.ReadTriggerId(bits));
            Assert.Equal(9998, xNetwork.ReadSkillId(bits));
            Assert.Equal(account, xNetwork.ReadItemId(bits));
            Assert.Equal(99999u, xNetwork.ReadItemInfoId(bits));
            Assert.Equal(new uint[] { 1, 99999, 5 }, xNetwork.ReadItemInfoIds(bits, 3));
            xVector3 read = xNetwork.ReadStagePos(bits);
            Assert.Equal(pos.x, read.x);
            Assert.Equal(pos.y, read.y);
            Assert.Equal(pos.z, read.z);
            Assert.Equal(uint.MaxValue, xNetwork.ReadDamage(bits));
            Assert.Equal(10, xNetwork.ReadSkillTargetCount(bits));
            Assert.False(xNetwork.ReadFlag(bits));
        }

        [Fact]
        public void EveryFieldRoundTripsInARow()
        {
            xVector3 pos = new xVector3(12.34f, -5.5f, 99999f);
            xBitStream bits = WriteAll(uint.MaxValue, ushort.MaxValue, 255, ulong.MaxValue, 999999, "알사빅 용사", pos);
            bits.Position = 0;
            ReadAll(bits, uint.MaxValue, ushort.MaxValue, 255, ulong.MaxValue, 999999, "알사빅 용사", pos);

            bits = WriteAll(0, 0, 0, 0, 0, "", new xVector3(-99999f, 0, -0.01f));
            bits.Position = 0;
            ReadAll(bits, 0, 0, 0, 0, 0, "", new xVector3(-99999f, 0, -0.01f));
        }

        [Fact]
        public void BytesOfOneStreamReadBackInAnother()
        {
            xBitStream written = WriteAll(7, 2, 30, 1234567890123, 42, "alice", new xVector3(1.5f, -2f, 3f));
            byte[] data = written.ToArray();

            xBitStream bits = new xBitStream();
            bits.Write(data, 0, data.Length);
            bits.Position = 0;
            ReadAll(bits, 7, 2, 30, 1234567890123, 42, "alice", new xVector3(1.5f, -2f, 3f));
        }

        [Fact]
        public void ReadingPastTheEndThrows()
        {
            xBitStream bits = new xBitStream();
            xNetwork.WriteOrder(bits, xNetwork.eOrder.ALIVE);
            bits.Position = 0;
            xNetwork.ReadOrder(bits);
            Assert.Throws<xNetworkOverPacketException>(() => xNetwork.ReadAccountId(bits));
        }
    }
}
