/*
 * Checks the liveness reward table and the per-user liveness record, which keeps daili, day3 and
 * day7 totals, each with its own got-reward field. Tests set fields by hand to put the record on
 * either side of a window's end. They then check which totals the check call zeroes, how gains are
 * capped, and which status string each claim returns.
 */
using System;
using Xunit;

namespace ExeLiveness.Tests
{
    public class LivenessTests
    {
        #region TOOL
        /// <summary>
        /// Claims one reward at the current time and returns just the status string; the reward
        /// details are dropped.
        /// </summary>
        private static string GotReward(int liveID, ref EggLiveInfo live)
        {
            string error;
            LiveRewardInfo reward;
            LivenessInfor.Mgr.SV_GotReward(liveID, DateTime.Now, ref live, out reward, out error);
            return error;
        }
        #endregion

        [Fact]
        public void RewardTableListsSevenRewardsAndFindsById()
        {
            // The expected text is compared whole, so any change to the table's content or its
            // writer's format fails this test.
            Assert.Equal("a:0,b:500,f:15a:1,b:1000,e:16,f:40a:2,b:1500,e:41,f:70a:3,b:2000,e:71,f:100"
                         + "a:4,b:3000,e:101,f:150a:5,b:5000,c:20,f:250a:6,b:10000,c:20,e:251,f:600",
                         LivenessInfor.Mgr.Serializa());
            LiveRewardInfo info;
            Assert.True(LivenessInfor.Mgr.GetRewardInfo(LiveID.day7_2, out info));
            Assert.Equal(600, info._plat);
            Assert.False(LivenessInfor.Mgr.GetRewardInfo(LiveID.num, out info));
        }

        [Fact]
        public void CheckZeroesANewDayAndPassedWindowsOnly()
        {
            string error;
            DateTime sysTime = DateTime.Now;
            EggLiveInfo live = default(EggLiveInfo);
            live.dailiLive = 50;
            live.gotDailiReward = 3;
            live.day3Live = 30;
            live.gotDay3Reward = 1;
            live.day7Live = 200;
            live.gotDay7Reward = 1;
            live.lastUpdate = sysTime;
            // A day3Time in the past ends that window, a day7Time ahead does not, and a same-day
            // lastUpdate keeps the daili totals.
            live.day3Time = sysTime.AddDays(-1);
            live.day7Time = sysTime.AddDays(1);
            LivenessInfor.Mgr.SV_CheckUserInfo(sysTime, ref live, out error);
            Assert.Equal("ok", error);
            Assert.Equal(new int[] { 50, 3, 0, 0, 200, 1 },
                         new int[] { live.dailiLive, live.gotDailiReward, live.day3Live, live.gotDay3Reward, live.day7Live, live.gotDay7Reward });

            live.lastUpdate = sysTime.AddDays(-1);
            // A day7Time equal to sysTime already counts as ended, so the day7 totals are zeroed
            // along with the daili ones of the previous day.
            live.day7Time = sysTime;
            LivenessInfor.Mgr.SV_CheckUserInfo(sysTime, ref live, out error);
            Assert.Equal(new int[] { 0, 0, 0, 0 }, new int[] { live.dailiLive, live.gotDailiReward, live.day7Live, live.gotDay7Reward });
            Assert.Equal(sysTime, live.lastUpdate);
        }

        [Fact]
        public void GainIsCappedAndTheFirstGainStartsTheWeek()
        {
            string error;
            DateTime sysTime = DateTime.Now;
            EggLiveInfo live = default(EggLiveInfo);
            // A gain of 0 does not start the week, so day7Time stays at DateTime.MinValue.
            LivenessInfor.Mgr.SV_UpdateUserInfo(0, sysTime, ref live, out error);
            Assert.Equal(DateTime.MinValue, live.day7Time);

            LivenessInfor.Mgr.SV_UpdateUserInfo(20, sysTime, ref live, out error);
            Assert.Equal("ok", error);
            Assert.Equal(20, live.dailiLive);
            Assert.Equal(20, live.day7Live);
            DateTime weekEnd = live.day7Time;
            // The week end is set seven days after a clock reading taken during the call, so it
            // lies in this range.
            Assert.InRange(weekEnd, sysTime.AddDays(7), DateTime.Now.AddDays(7));

            LivenessInfor.Mgr.SV_UpdateUserInfo(700, sysTime, ref live, out error);
            // 20 + 700 is cut to the daili cap of 150 and the day7 cap of 600, and the week end
            // stays where the first gain set it.
            Assert.Equal(150, live.dailiLive);
            Assert.Equal(600, live.day7Live);
            Assert.Equal(weekEnd, live.day7Time);
        }

        [Fact]
        public void DailyRewardsReachTheCapOfOneHundredFifty()
        {
            string error;
            EggLiveInfo live = default(EggLiveInfo);
            LivenessInfor.Mgr.SV_UpdateUserInfo(100, DateTime.Now, ref live, out error);
            LivenessInfor.Mgr.SV_UpdateUserInfo(115, DateTime.Now, ref live, out error);
            Assert.Equal(150, live.dailiLive);
            // Every daili reward id below daili_num claims ok at 150, so no daili threshold lies
            // above the cap.
            for (int P = LiveID.daili_1; P < LiveID.daili_num; P++)
            {
                Assert.Equal("ok", GotReward(P, ref live));
            }
        }

        [Fact]
        public void RewardCodesFollowTheStateOfTheirOwnWindow()
        {
            string error;
            LiveRewardInfo info;
            EggLiveInfo live = default(EggLiveInfo);
            LivenessInfor.Mgr.SV_UpdateUserInfo(20, DateTime.Now, ref live, out error);
            // The day7 total is set by hand past day7_1's threshold while the daili total stays at
            // 20.
            live.day7Live = 250;
            LivenessInfor.Mgr.GetRewardInfo(LiveID.daili_2, out info);
            // State 0 goes with noDone, 1 with ok and 2 with goted in the claim results below.
            Assert.Equal(0, live.GetRewardState(info));
            Assert.Equal("noDone", GotReward(LiveID.daili_2, ref live));

            LivenessInfor.Mgr.GetRewardInfo(LiveID.day7_1, out info);
            Assert.Equal(1, live.GetRewardState(info));
            Assert.Equal("ok", GotReward(LiveID.day7_1, ref live));
            Assert.Equal(1, live.gotDay7Reward);
            Assert.Equal(0, live.gotDailiReward);
            Assert.Equal(2, live.GetRewardState(info));
            Assert.Equal("goted", GotReward(LiveID.day7_1, ref live));
            Assert.Equal("noDone", GotReward(LiveID.day7_2, ref live));

            Assert.Equal("ok", GotReward(LiveID.daili_1, ref live));
            Assert.Equal(1, live.gotDailiReward);
            Assert.Equal("unknown", GotReward(LiveID.num, ref live));
        }

        [Fact]
        public void RecordRoundTrips()
        {
            EggLiveInfo live = new EggLiveInfo { userID = 1001, dailiLive = 40, day3Live = 3, day7Live = 260, gotDailiReward = 3,
                                                 gotDay3Reward = 1, gotDay7Reward = 1, lastUpdate = new DateTime(2026, 12, 10, 8, 30, 0),
                                                 day3Time = new DateTime(2026, 12, 12), day7Time = new DateTime(2026, 12, 16, 9, 0, 0) };
            // Equality on the whole record needs every field, including all three times, to
            // survive the text form.
            Assert.Equal(live, EggLiveInfo.Deserial(live.ToSerializa(live)));
        }
    }
}
