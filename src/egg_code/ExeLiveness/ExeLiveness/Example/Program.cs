/*
 * Walks user 1001 through the daily quest and liveness calls and prints each call's status string.
 * After printing both reward tables, it checks and updates the quest record and claims two quest
 * rewards. It then feeds the first claim's liveness points into the liveness record and claims one
 * liveness reward twice. Finally both records are written to text, read back and printed again.
 */
using System;
using ExeLiveness;

namespace Example
{
    // Plays the game server's part for one user: the server itself is not in this repository.
    public class Program
    {
        public static void Main(string[] args)
        {
            #region TABLES
            Console.WriteLine("Quest table: " + DailiQuestInfor.Mgr.Serialize());
            Console.WriteLine("Liveness table: " + LivenessInfor.Mgr.Serializa());
            #endregion

            #region DAILI_QUEST
            // One status string is reused as the out parameter of every call, so each print shows
            // only the call just made.
            string error;
            // Every call gets this same time value, so all of them judge the day against one clock
            // reading.
            DateTime sysTime = DateTime.Now;
            EggDailiQuest quest = default(EggDailiQuest);
            quest.userID = 1001;
            EggLiveInfo live = default(EggLiveInfo);
            live.userID = 1001;

            // Run on the empty default record, the check gives it a fresh 32-slot progress array
            // and stamps lastUpdate, as the tests show.
            DailiQuestInfor.Mgr.SV_CheckUserQuest(sysTime, ref quest, out error);
            Console.WriteLine("SV_CheckUserQuest: " + error);

            EggDailiQuest got = default(EggDailiQuest);
            got.process = new int[32];
            got.process[questID.allfreeGame] = 1;
            got.process[questID.singleWave] = 3;
            DailiQuestInfor.Mgr.SV_UpdateUserQuest(got, sysTime, ref quest, out error);
            Console.WriteLine("SV_UpdateUserQuest: " + error);

            QuestInfo questInfo;
            DailiQuestInfor.Mgr.SV_GotQuestReward(questID.allfreeGame, ref quest, sysTime, out questInfo, out error);
            Console.WriteLine("SV_GotQuestReward allfreeGame: " + error);
            QuestInfo notReached;
            // A separate out variable keeps this claim from overwriting questInfo, whose _live is
            // used below.
            DailiQuestInfor.Mgr.SV_GotQuestReward(questID.singleWave, ref quest, sysTime, out notReached, out error);
            Console.WriteLine("SV_GotQuestReward singleWave: " + error);
            #endregion

            #region LIVENESS
            LivenessInfor.Mgr.SV_UpdateUserInfo(questInfo._live, sysTime, ref live, out error);
            Console.WriteLine("SV_UpdateUserInfo " + questInfo._live.ToString() + ": " + error);

            LiveRewardInfo reward;
            LivenessInfor.Mgr.SV_GotReward(LiveID.daili_1, sysTime, ref live, out reward, out error);
            Console.WriteLine("SV_GotReward daili_1: " + error);
            // Claiming the same reward again shows what a repeat claim returns.
            LivenessInfor.Mgr.SV_GotReward(LiveID.daili_1, sysTime, ref live, out reward, out error);
            Console.WriteLine("SV_GotReward daili_1 again: " + error);
            #endregion

            #region STORE
            string questText = quest.ToSerializa();
            string liveText = live.ToSerializa(live);
            Console.WriteLine("Stored quest record:\n" + questText);
            Console.WriteLine("Stored live record: " + liveText);
            EggDailiQuest loadedQuest = EggDailiQuest.Deserializa(questText);
            EggLiveInfo loadedLive = EggLiveInfo.Deserial(liveText);
            Console.WriteLine("Loaded quest record:\n" + loadedQuest.ToSerializa());
            Console.WriteLine("Loaded live record: " + loadedLive.ToSerializa(loadedLive));
            #endregion
        }
    }
}
