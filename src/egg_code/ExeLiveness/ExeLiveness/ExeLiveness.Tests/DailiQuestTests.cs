/*
 * Checks the daily quest table and the per-user quest record against fixed expectations. Each test
 * starts from a default record with one shared time value and drives it through the check, update
 * and reward calls. To reach the new-day path, a test moves lastUpdate back a day. The Got helper
 * builds the progress delta that the update call takes.
 */
using System;
using Xunit;

namespace ExeLiveness.Tests
{
    public class DailiQuestTests
    {
        #region TOOL
        /// <summary>
        /// Builds a 32-slot delta with only one quest's amount set, the shape SV_UpdateUserQuest
        /// takes as its first argument.
        /// </summary>
        private static EggDailiQuest Got(int quest, int amount)
        {
            EggDailiQuest got = default(EggDailiQuest);
            got.process = new int[32];
            got.process[quest] = amount;
            return got;
        }
        #endregion

        [Fact]
        public void QuestTableListsSeventeenQuestsAndFindsById()
        {
            string table = DailiQuestInfor.Mgr.Serialize();
            // RemoveEmptyEntries drops the empty piece after the trailing ';', so the count equals
            // the number of table entries.
            Assert.Equal(questID.num, table.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.StartsWith("a:0,b:100,d:5,f:1;a:1,b:100,d:10,f:5;", table);
            QuestInfo info;
            Assert.True(DailiQuestInfor.Mgr.GetQuestInfo(questID.beat, out info));
            Assert.Equal(40, info._target);
            // allfreeMvp has an id but no table entry, so the lookup returns false.
            Assert.False(DailiQuestInfor.Mgr.GetQuestInfo(questID.allfreeMvp, out info));
        }

        [Fact]
        public void CheckGivesNewRecordSlotsAndZeroesOnlyAnotherDaysProgress()
        {
            string error;
            DateTime sysTime = DateTime.Now;
            EggDailiQuest quest = default(EggDailiQuest);
            DailiQuestInfor.Mgr.SV_CheckUserQuest(sysTime, ref quest, out error);
            Assert.Equal("ok", error);
            // xUnit compares arrays item by item, so this asserts 32 zeroed slots.
            Assert.Equal(new int[32], quest.process);
            Assert.Equal(sysTime, quest.lastUpdate);

            quest.process[questID.beat] = 7;
            DailiQuestInfor.Mgr.SV_CheckUserQuest(sysTime, ref quest, out error);
            Assert.Equal(7, quest.process[questID.beat]);

            // Moving lastUpdate back one day makes the next check treat the record as from another
            // day and zero its progress.
            quest.lastUpdate = sysTime.AddDays(-1);
            DailiQuestInfor.Mgr.SV_CheckUserQuest(sysTime, ref quest, out error);
            Assert.Equal(0, quest.process[questID.beat]);
        }

        [Fact]
        public void UpdateAddsProgressUpToTargetAndLeavesClaimedQuests()
        {
            string error;
            DateTime sysTime = DateTime.Now;
            EggDailiQuest quest = default(EggDailiQuest);
            DailiQuestInfor.Mgr.SV_UpdateUserQuest(Got(questID.beat, 30), sysTime, ref quest, out error);
            Assert.Equal("ok", error);
            Assert.Equal(30, quest.process[questID.beat]);
            DailiQuestInfor.Mgr.SV_UpdateUserQuest(Got(questID.beat, 30), sysTime, ref quest, out error);
            // 30 + 30 = 60 is cut to beat's target of 40.
            Assert.Equal(40, quest.process[questID.beat]);

            quest.process[questID.drawEgg] = 2;
            DailiQuestInfor.Mgr.SV_UpdateUserQuest(Got(questID.drawEgg, 1), sysTime, ref quest, out error);
            // The slot was set to 2 by hand, and an update of 1 leaves it at 2, the state the test
            // name calls claimed.
            Assert.Equal(2, quest.process[questID.drawEgg]);

            quest.lastUpdate = sysTime.AddDays(-1);
            // The update does the new-day zeroing too: beat drops to 0 while singleWave still
            // keeps its 1, so zeroing comes before the add.
            DailiQuestInfor.Mgr.SV_UpdateUserQuest(Got(questID.singleWave, 1), sysTime, ref quest, out error);
            Assert.Equal(0, quest.process[questID.beat]);
            Assert.Equal(1, quest.process[questID.singleWave]);
        }

        [Fact]
        public void RewardIsOkOnceAtTargetAndFaildOtherwise()
        {
            string error;
            QuestInfo info;
            DateTime sysTime = DateTime.Now;
            EggDailiQuest quest = default(EggDailiQuest);
            DailiQuestInfor.Mgr.SV_UpdateUserQuest(Got(questID.arenaMvp, 1), sysTime, ref quest, out error);
            DailiQuestInfor.Mgr.SV_GotQuestReward(questID.arenaMvp, ref quest, sysTime, out info, out error);
            Assert.Equal("ok", error);
            Assert.Equal(25, info._live);
            // A successful claim moves arenaMvp's slot from 1 to 2, and the second claim below
            // then fails.
            Assert.Equal(2, quest.process[questID.arenaMvp]);

            DailiQuestInfor.Mgr.SV_GotQuestReward(questID.arenaMvp, ref quest, sysTime, out info, out error);
            Assert.Equal("faild", error);
            DailiQuestInfor.Mgr.SV_GotQuestReward(questID.singleWave, ref quest, sysTime, out info, out error);
            Assert.Equal("faild", error);
            DailiQuestInfor.Mgr.SV_GotQuestReward(questID.allfreeMvp, ref quest, sysTime, out info, out error);
            Assert.Equal("faild", error);
        }

        [Fact]
        public void RecordRoundTripsAndResets()
        {
            EggDailiQuest quest = Got(questID.costRuby, 9);
            quest.userID = 1001;
            // Slot 31 is the last of 32, so the round trip is checked to the end of the array.
            quest.process[31] = 4;
            quest.lastUpdate = new DateTime(2026, 12, 10, 8, 30, 0);
            EggDailiQuest loaded = EggDailiQuest.Deserializa(quest.ToSerializa());
            Assert.Equal(1001, loaded.userID);
            Assert.Equal(quest.process, loaded.process);
            Assert.Equal(quest.lastUpdate, loaded.lastUpdate);

            loaded.Reset();
            Assert.Equal(new int[32], loaded.process);
        }
    }
}
