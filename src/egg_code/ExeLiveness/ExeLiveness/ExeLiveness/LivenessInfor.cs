/*
 * Tracks two kinds of per-user progress: daily quests, where each quest id indexes a counter that
 * can be claimed once it reaches its target, and a liveness score, kept per day and per seven-day
 * window, whose thresholds unlock rewards recorded as bits. DailiQuestInfor and LivenessInfor are
 * singletons, created on first access through Mgr, that hold fixed reward tables. Callers pass
 * user records by ref, so the SV_ methods change the caller's copy in place and report status
 * through an out string. The SV_ update methods run their period-reset check before they add
 * progress. The user records and the table rows each have their own text formats.
 */
using System;
using System.Linq;

namespace ExeLiveness
{
    /// <summary>
    /// Quest ids are used as indexes into EggDailiQuest.process and as the _id of DailiQuestInfor's
    /// table rows. Ids 0 to 16 have rows in that same order, so a row's position equals its id.
    /// </summary>
    public class questID
    {
        public const int drawEgg = 0;
        public const int singleWave = 1;
        public const int allfreeGame = 2;
        public const int itemGame = 3;
        public const int gotCrown = 4;
        public const int teamGame = 5;
        public const int arenaGame = 6;
        public const int arenaMvp = 7;
        public const int aced = 8;
        public const int beat = 9;
        public const int useHammer = 10;
        public const int share = 11;
        public const int likeUser = 12;
        public const int addoneFrd = 13;
        public const int playWithFrd = 14;
        public const int costCoin = 15;
        public const int costRuby = 16;
        /// <summary>
        /// num is 17, the count of ids 0 to 16. allfreeMvp has no table row, so GetQuestInfo
        /// returns false for it.
        /// </summary>
        public const int num = 17;
        public const int allfreeMvp = 18;

    }
    [System.Serializable]
    public struct EggDailiQuest
    {
        public int userID;
        /// <summary>
        /// Progress for each quest id. A value equal to the quest's _target means the quest can be
        /// claimed, and _target + 1 means it has been claimed (see SV_GotQuestReward).
        /// </summary>
        public int[] process;
        public DateTime lastUpdate;

        /// <summary>
        /// Zeroes progress in place and keeps the array's length.
        /// </summary>
        public void Reset()
        {
            for (int P = 0; P < process.Length; P++)
            {
                process[P] = 0;
            }
        }
        /// <summary>
        /// Writes three lines: userID, then each process value followed by a comma, then lastUpdate
        /// in current-culture format. For example, id 7 with progress [1,2] gives "7\n1,2,\n"
        /// followed by the date.
        /// </summary>
        public string ToSerializa()
        {
            string result = string.Empty;
            result += userID.ToString() + "\n";
            for (int P = 0; P < process.Length; P++)
            {
                result += process[P].ToString() + ",";
            }
            result += "\n" + lastUpdate.ToString();
            return result;
        }
        public static EggDailiQuest Deserializa(string serial)
        {
            EggDailiQuest result = default(EggDailiQuest);
            // Splitting on both CR and LF with empty entries removed lets LF and CRLF line ends
            // parse alike. Any field that fails to parse stays 0 or DateTime.MinValue.
            string[] output = serial.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int.TryParse(output[0], out result.userID);
            // The array is sized 32, the same size SV_CheckUserQuest allocates, and the loop reads
            // one comma-separated value into each slot.
            result.process = new int[32];
            string[] values = output[1].Split(new char[] { ',' });
            for (int i = 0; i < result.process.Length; i++)
            {
                int.TryParse(values[i], out result.process[i]);
            }
            DateTime.TryParse(output[2], out result.lastUpdate);
            return result;
        }
    }
    public struct QuestInfo
    {
        /// <summary>
        /// _target is the progress count that makes a quest claimable. It also caps progress in
        /// UpdateUserQuestKer.
        /// </summary>
        public int _id { get; private set; }
        public int _coin { get; private set; }
        public int _ruby { get; private set; }
        public int _live { get; private set; }
        public int _partial { get; private set; }
        public int _target { get; private set; }
        /// <summary>
        /// Chaining to this() lets the constructor assign the struct's auto-properties through
        /// their setters.
        /// </summary>
        public QuestInfo(int id, int coin, int ruby, int live, int part, int target)
            : this()
        {
            this._id = id;
            this._coin = coin;
            this._ruby = ruby;
            this._live = live;
            this._partial = part;
            this._target = target;
        }
        /// <summary>
        /// Emits key:value pairs: a for id, b for coin, c for ruby, d for live and f for target.
        /// Zero fields other than id are left out, _partial is not written, and the entry ends with
        /// ';'. For example, the drawEgg row gives "a:0,b:100,d:5,f:1;".
        /// </summary>
        public string ToSerializa()
        {
            string id = "a:" + this._id.ToString() + ",";
            string coin = this._coin != 0 ? "b:" + this._coin.ToString() + "," : string.Empty;
            string ruby = this._ruby != 0 ? "c:" + this._ruby.ToString() + "," : string.Empty;
            string live = this._live != 0 ? "d:" + this._live.ToString() + "," : string.Empty;
            string target = this._target != 0 ? "f:" + this._target.ToString() : string.Empty;
            return string.Format("{0}{1}{2}{3}{4};", id, coin, ruby, live, target);
        }
    }
    public class DailiQuestInfor
    {
        const string OK = "ok";
        const string FAILD = "faild";
        private static DailiQuestInfor instance;
        private QuestInfo[] mQuestInfos;
        public static DailiQuestInfor Mgr
        {
            get
            {
                if (DailiQuestInfor.instance == null)
                {
                    DailiQuestInfor.instance = new DailiQuestInfor();

                }
                return DailiQuestInfor.instance;
            }
        }
        private DailiQuestInfor()
        {
            // One row for each quest id 0 to 16, in id order. UpdateUserQuestKer pairs row P with
            // process[P], so adding or reordering rows changes which counter each target applies
            // to.
            mQuestInfos = new QuestInfo[] { new QuestInfo(questID.drawEgg, 100, 0, 5, 0, 1), 
                                            new QuestInfo(questID.singleWave, 100, 0, 10, 0, 5), 
                                            new QuestInfo(questID.allfreeGame, 100, 0, 20, 0, 1), 
                                            new QuestInfo(questID.itemGame, 100, 0, 15, 0, 1), 
                                            new QuestInfo(questID.gotCrown, 100, 0, 10, 0, 20), 
                                            new QuestInfo(questID.teamGame, 100, 0, 20, 0, 1), 
                                            new QuestInfo(questID.arenaGame, 100, 0, 15, 0, 1), 
                                            new QuestInfo(questID.arenaMvp, 100, 0, 25, 0, 1), 
                                            new QuestInfo(questID.aced, 100, 0, 10, 0, 8), 
                                            new QuestInfo(questID.beat, 100, 0, 10, 0, 40), 
                                            new QuestInfo(questID.useHammer, 100, 0, 15, 0, 1), 
                                            new QuestInfo(questID.share, 100, 0, 15, 0, 1), 
                                            new QuestInfo(questID.likeUser, 100, 0, 5, 0, 1), 
                                            new QuestInfo(questID.addoneFrd, 100, 0, 10, 0, 1), 
                                            new QuestInfo(questID.playWithFrd, 100, 0, 10, 0, 1),
                                            new QuestInfo(questID.costCoin, 100, 0, 10, 0, 3000),
                                            new QuestInfo(questID.costRuby, 100, 0, 10, 0, 100) };
        }
        /// <summary>
        /// The check runs first so that a day reset and a missing process array are handled before
        /// progress is added. error ends as "ok".
        /// </summary>
        public void SV_UpdateUserQuest(EggDailiQuest got, DateTime sysTime, ref EggDailiQuest userInfo, out string error)
        {
            this.SV_CheckUserQuest(sysTime, ref userInfo, out error);
            UpdateUserQuestKer(got, sysTime, ref userInfo);
            error = OK;
        }
        public void SV_CheckUserQuest(DateTime sysTime, ref EggDailiQuest userInfo, out string error)
        {
            if (userInfo.process == null || userInfo.process.Length == 0)
                userInfo.process = new int[32];
            // Compares only the day of the month of the machine clock with that of lastUpdate.
            // lastUpdate is then stamped with sysTime either way.
            if (DateTime.Now.Day != userInfo.lastUpdate.Day)
            {
                for (int P = 0; P < userInfo.process.Length; P++)
                    userInfo.process[P] = 0;
            }
            userInfo.lastUpdate = sysTime;
            error = OK;
        }
        /// <summary>
        /// A claim succeeds only when progress equals _target exactly. The counter is then set to
        /// _target + 1, so a second claim fails the equality test, and UpdateUserQuestKer skips it
        /// because it is at or above target. Example with drawEgg, target 1: progress 1, claim
        /// gives 2, and a further claim returns "faild". For an unknown id, questInfo stays default
        /// and error is "faild".
        /// </summary>
        public void SV_GotQuestReward(int quest, ref EggDailiQuest userInfo, DateTime sysTime, out QuestInfo questInfo, out string error)
        {
            if (this.GetQuestInfo(quest, out questInfo))
            {
                // process is indexed by the quest id itself, so the id must be below the array's
                // length.
                if (userInfo.process[quest] != questInfo._target)
                {
                    error = FAILD;
                    return;
                }
                userInfo.process[quest] = questInfo._target + 1;
                userInfo.lastUpdate = sysTime;
                error = OK;
                return;
            }
            error = FAILD;
        }
        /// <summary>
        /// Joins the rows, each ending in ';', for example "a:0,b:100,d:5,f:1;a:1,b:100,d:10,f:5;"
        /// and so on for all 17 rows.
        /// </summary>
        public string Serialize()
        {
            string result = string.Empty;
            for (int P = 0; P < mQuestInfos.Length; P++)
            {
                result += mQuestInfos[P].ToSerializa();
            }
            return result;
        }
        /// <summary>
        /// Linear search that returns the first row whose id matches. On a miss, gotInfo stays
        /// default and the method returns false.
        /// </summary>
        public bool GetQuestInfo(int id, out QuestInfo gotInfo)
        {
            gotInfo = default(QuestInfo);
            for (int P = 0; P < mQuestInfos.Length; P++)
            {
                if (mQuestInfos[P]._id == id)
                {
                    gotInfo = mQuestInfos[P];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// For each table row P, adds got.process[P] to ori.process[P] and caps the sum at that
        /// row's target. Example for gotCrown, target 20: 15 + 8 = 23, capped to 20. Counters
        /// already at or above target, including claimed ones at target + 1, are left unchanged.
        /// Both arrays need at least 17 entries.
        /// </summary>
        public void UpdateUserQuestKer(EggDailiQuest got, DateTime sysTime, ref EggDailiQuest ori)
        {
            for (int P = 0; P < mQuestInfos.Length; P++)
            {
                if (ori.process[P] >= mQuestInfos[P]._target)
                    continue;
                ori.process[P] = Math.Min(ori.process[P] + got.process[P], mQuestInfos[P]._target);
            }
            ori.lastUpdate = sysTime;
        }
    }
    /// <summary>
    /// daili_1 to daili_5 (0 to 4) are also bit positions in gotDailiReward. day7_1 and day7_2 (5
    /// and 6) map to bits 0 and 1 of gotDay7Reward through id - day7_1. daili_num shares the value
    /// 5 with day7_1.
    /// </summary>
    public class LiveID
    {
        public const int daili_1 = 0;
        public const int daili_2 = 1;
        public const int daili_3 = 2;
        public const int daili_4 = 3;
        public const int daili_5 = 4;
        public const int daili_num = 5;
        public const int day7_1 = 5;
        public const int day7_2 = 6;
        public const int num = 7;
    }
    /// <summary>
    /// dailiLive is the score for the current day and day7Live the score for the window ending at
    /// day7Time. The got*Reward fields are bit sets of rewards already claimed.
    /// </summary>
    [Serializable]
    public struct EggLiveInfo
    {
        public int userID;
        public int dailiLive;
        public int day3Live;
        public int day7Live;
        public int gotDailiReward;
        public int gotDay3Reward;
        public int gotDay7Reward;
        public DateTime lastUpdate;
        public DateTime day3Time;
        public DateTime day7Time;
        /// <summary>
        /// Formats the argument obj rather than this. It joins, with '-', the fields userID,
        /// dailiLive, day3Live, day7Live, lastUpdate, day3Time, day7Time, gotDailiReward,
        /// gotDay3Reward and gotDay7Reward, in the order Deserial reads them.
        /// </summary>
        public string ToSerializa(EggLiveInfo obj)
        {
            return string.Format("{9}-{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}", obj.dailiLive, obj.day3Live, obj.day7Live, obj.lastUpdate, obj.day3Time, obj.day7Time,
                                                                            obj.gotDailiReward, obj.gotDay3Reward, obj.gotDay7Reward, obj.userID);
        }
        public static EggLiveInfo Deserial(string serial)
        {
            EggLiveInfo result = default(EggLiveInfo);
            // Reads ten fields by position. Any field that fails to parse stays 0 or
            // DateTime.MinValue.
            string[] splited = serial.Split(new char[] { '-' });
            int.TryParse(splited[0], out result.userID);
            int.TryParse(splited[1], out result.dailiLive);
            int.TryParse(splited[2], out result.day3Live);
            int.TryParse(splited[3], out result.day7Live);
            DateTime.TryParse(splited[4], out result.lastUpdate);
            DateTime.TryParse(splited[5], out result.day3Time);
            DateTime.TryParse(splited[6], out result.day7Time);
            int.TryParse(splited[7], out result.gotDailiReward);
            int.TryParse(splited[8], out result.gotDay3Reward);
            int.TryParse(splited[9], out result.gotDay7Reward);

            return result;
        }
        /// <summary>
        /// Returns 2 if the claimed bit is set, 0 if the score is below _plat, and 1 if the reward
        /// can be claimed. Daily ids test dailiLive and bit id, while day7 ids test day7Live and
        /// bit id - 5. Example for daili_2, with _plat 40: a dailiLive of 35 gives 0, 40 gives 1,
        /// and once bit value 2 is set it gives 2. The claimed test comes first, so a claimed
        /// reward returns 2 whatever the score.
        /// </summary>
        public int GetRewardState(LiveRewardInfo rewardInfo)
        {
            Console.WriteLine(this.ToString() + "\n" + rewardInfo.ToSerializa());
            bool isGot = false;
            int currLive = 0;
            switch (rewardInfo._id)
            {
                case LiveID.daili_1:
                case LiveID.daili_2:
                case LiveID.daili_3:
                case LiveID.daili_4:
                case LiveID.daili_5:
                    {
                        currLive = this.dailiLive;
                        if ((this.gotDailiReward & (1 << rewardInfo._id)) != 0)
                        {
                            isGot = true;
                        }
                    }
                    break;
                case LiveID.day7_1:
                case LiveID.day7_2:
                    {
                        currLive = this.day7Live;
                        if ((this.gotDay7Reward & (1 << (rewardInfo._id - LiveID.day7_1))) != 0)
                        {
                            isGot = true;
                        }
                    }
                    break;
            }
            // An id outside both groups leaves currLive at 0 and isGot false, so the result
            // depends only on its _plat.
            if (isGot)
                return 2;
            if (currLive < rewardInfo._plat)
                return 0;
            return 1;
        }
        /// <summary>
        /// Sets the claimed bit; for example, day7_2 sets bit value 2 in gotDay7Reward. This
        /// mutates the struct, so the change lasts only when it is called on a variable such as
        /// SV_GotReward's ref parameter. Ids outside both groups change nothing.
        /// </summary>
        public void GotLiveReward(int liveID)
        {
            switch (liveID)
            {
                case LiveID.daili_1:
                case LiveID.daili_2:
                case LiveID.daili_3:
                case LiveID.daili_4:
                case LiveID.daili_5:
                    {
                        this.gotDailiReward |= (1 << liveID);
                    }
                    break;
                case LiveID.day7_1:
                case LiveID.day7_2:
                    {
                        this.gotDay7Reward |= (1 << (liveID - LiveID.day7_1));
                    }
                    break;
            }
            Console.WriteLine(this.ToString());
        }
    }
    /// <summary>
    /// _plat is the score needed to claim, which GetRewardState compares against. _floor is read
    /// only by ToSerializa.
    /// </summary>
    public struct LiveRewardInfo
    {
        public int _id;
        public int _coin;
        public int _ruby;
        public int _part;
        public int _floor;
        public int _plat;

        public LiveRewardInfo(int id, int coin, int ruby, int part, int floor, int plat)
        {
            this._id = id;
            this._coin = coin;
            this._ruby = ruby;
            this._part = part;
            this._floor = floor;
            this._plat = plat;
        }
        /// <summary>
        /// Uses the same keys as QuestInfo, adds e for _floor, and has no terminator. For example,
        /// daili_2 gives "a:1,b:1000,e:16,f:40".
        /// </summary>
        public string ToSerializa()
        {
            string id = "a:" + this._id.ToString() + ",";
            string coin = this._coin != 0 ? "b:" + this._coin.ToString() + "," : string.Empty;
            string ruby = this._ruby != 0 ? "c:" + this._ruby.ToString() + "," : string.Empty;
            string part = this._part != 0 ? "d:" + this._part.ToString() + "," : string.Empty;
            string floor = this._floor != 0 ? "e:" + this._floor.ToString() + "," : string.Empty;
            string plat = this._plat != 0 ? "f:" + this._plat.ToString() : string.Empty;
            return string.Format("{0}{1}{2}{3}{4}{5}", id, coin, ruby, part, floor, plat);
        }
    }
    public class LivenessInfor
    {
        #region INSTAN
        const string OK = "ok";
        const string FAILD = "faild";
        private static LivenessInfor instance;

        #endregion
        #region VARIAVLE
        private LiveRewardInfo[] mRewardInfo;
        #endregion
        #region ACCESSOR
        public static LivenessInfor Mgr
        {
            get
            {
                if (LivenessInfor.instance == null)
                {
                    LivenessInfor.instance = new LivenessInfor();

                }
                return LivenessInfor.instance;
            }
        }
        #endregion

        #region INIT
        private LivenessInfor()
        {
            // The daily thresholds 15, 40, 70, 100 and 150 end at UpdateLiveKer's daily cap of
            // 150, and day7_2's threshold of 600 equals the seven-day cap.
            mRewardInfo = new LiveRewardInfo[] { new LiveRewardInfo(LiveID.daili_1, 500, 0, 0, 0, 15),
                                                 new LiveRewardInfo(LiveID.daili_2, 1000, 0, 0, 16, 40),
                                                 new LiveRewardInfo(LiveID.daili_3, 1500, 0, 0, 41, 70),
                                                 new LiveRewardInfo(LiveID.daili_4, 2000, 0, 0, 71, 100),
                                                 new LiveRewardInfo(LiveID.daili_5, 3000, 0, 0, 101, 150),
                                                 new LiveRewardInfo(LiveID.day7_1, 5000, 20, 0, 0, 250),
                                                 new LiveRewardInfo(LiveID.day7_2, 10000, 20, 0, 251, 600)
            };
        }

        #endregion
        #region TOOL

        /// <summary>
        /// Resets expired periods before adding gotLive, so points earned on a new day are not
        /// wiped by that day's reset.
        /// </summary>
        public void SV_UpdateUserInfo(int gotLive, DateTime sysTime, ref EggLiveInfo userInfo, out string error)
        {
            Console.WriteLine(sysTime.ToString() + "Update User Live  " + gotLive.ToString());
            this.CheckUserInfoKer(sysTime, ref userInfo);
            this.UpdateLiveKer(gotLive, sysTime, ref userInfo);
            error = OK;
        }
        public void SV_CheckUserInfo(DateTime sysTime, ref EggLiveInfo userInfo, out string error)
        {
            Console.WriteLine(sysTime.ToString() + "Check User Live Info");
            this.CheckUserInfoKer(sysTime, ref userInfo);
            error = OK;
        }
        /// <summary>
        /// Maps the reward state to error: 1 gives "ok" and sets the bit on the caller's record, 0
        /// gives "noDone", and 2 gives "goted". An unknown liveID gives "unknown" with a default
        /// rewardInfo. The record changes only in the claimable case.
        /// </summary>
        public void SV_GotReward(int liveID, DateTime sysTime, ref EggLiveInfo userInfo, out LiveRewardInfo rewardInfo, out string error)
        {
            Console.WriteLine("GotReward User Live " + userInfo.userID.ToString() + " " + liveID.ToString());
            if (this.GetRewardInfo(liveID, out rewardInfo))
            {
                switch (userInfo.GetRewardState(rewardInfo))
                {
                    case 1:
                        {
                            error = OK;
                            userInfo.GotLiveReward(liveID);
                        } break;
                    case 0:
                        {
                            error = "noDone";
                        } break;
                    case 2:
                        {
                            error = "goted";
                        } break;
                    default:
                        {
                            error = "unknown";
                        } break;
                }
                return;
            }
            error = "unknown";
        }
        public bool GetRewardInfo(int liveID, out LiveRewardInfo rewardInfo)
        {

            for (int P = 0; P < mRewardInfo.Length; P++)
            {
                if (liveID == mRewardInfo[P]._id)
                {
                    rewardInfo = mRewardInfo[P];
                    return true;
                }
            }
            rewardInfo = default(LiveRewardInfo);
            return false;
        }
        private void CheckUserInfoKer(DateTime sysTime, ref EggLiveInfo userInfo)
        {
            // A default record has DateTime.MinValue deadlines, so its first check resets the day3
            // and day7 scores and bits.
            if (sysTime >= userInfo.day3Time)
            {
                userInfo.day3Live = 0;
                userInfo.gotDay3Reward = 0;
            }
            if (sysTime >= userInfo.day7Time)
            {
                userInfo.day7Live = 0;
                userInfo.gotDay7Reward = 0;
            }
            // When the day of the year differs, zeroes the daily score and bits and stamps
            // lastUpdate with sysTime.
            if (sysTime.DayOfYear != userInfo.lastUpdate.DayOfYear)
            {
                userInfo.dailiLive = 0;
                userInfo.gotDailiReward = 0;
                userInfo.lastUpdate = sysTime;
            }
        }
        /// <summary>
        /// Adds gotLive to the daily score, capped at 150, and to the seven-day score, capped at
        /// 600; for example, 590 + 30 gives 600. lastUpdate and day7Time come from the machine
        /// clock rather than sysTime.
        /// </summary>
        private void UpdateLiveKer(int gotLive, DateTime sysTime, ref EggLiveInfo userInfo)
        {
            int dailiLiveLimit = 150;
            int day7LiveLimit = 600;
            userInfo.lastUpdate = DateTime.Now;
            userInfo.dailiLive = Math.Min(userInfo.dailiLive + gotLive, dailiLiveLimit);
            // A window starts on the first positive gain while day7Live is 0 and ends seven days
            // later. Gains later in the same window leave the deadline where it is.
            if (userInfo.day7Live == 0 && gotLive > 0)
            {
                userInfo.day7Time = DateTime.Now.AddDays(7);
            }
            userInfo.day7Live = Math.Min(userInfo.day7Live + gotLive, day7LiveLimit);
        }
        #endregion

        /// <summary>
        /// Joins the rows with no separator, so one row's f value runs straight into the next "a:",
        /// as in "f:15a:1,".
        /// </summary>
        public string Serializa()
        {
            string output = string.Empty;

            for (int P = 0; P < this.mRewardInfo.Length; P++)
            {
                output += this.mRewardInfo[P].ToSerializa();
            }
            return output;
        }
    }
}
