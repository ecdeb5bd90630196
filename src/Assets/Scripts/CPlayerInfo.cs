/*
 * Computes and applies player experience and rank progress, checks song and package ownership, and
 * tracks a double-experience timer, all against the saved player record at
 * CGlobalMgr.SaveMgr.saveData.PlayerInfo. CalcExp predicts how much experience a play result is
 * worth, optionally capped by the rank limit. addExp adds a value to the record, promotes rank
 * using getDeltaExp as the per-rank threshold, then saves. addDoubleExpTime adds seconds to the
 * bonus timer and stamps the current UTC second; checkDoubleExp subtracts the seconds elapsed
 * since that stamp and restamps without saving.
 */
using UnityEngine;
using System;

public class CPlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Experience is linear in score plus a flat 40, then multiplied by the grade bonus and by 1 +
    /// multiple; e.g. score 1000000, level 3, bonus 1, multiple 0 gives 45 * 3^1.08 + 40, about
    /// 187.
    /// </summary>
    public static int CalcExp(int level, int score, float multiple, bool withRanklock)
    {
        EGameGrade grade = CGameSetting.getGrade(score);
        float gradeBonus = 1f;
        if (grade == EGameGrade.O)
        {
            gradeBonus = 2f;
        }
        else if (grade == EGameGrade.Y)
        {
            gradeBonus = 1.5f;
        }
        else if (grade == EGameGrade.X)
        {
            gradeBonus = 1.2f;
        }

        // Level is clamped to 3..15 before the power, so levels outside that range earn as if at
        // the nearer bound.
        float exp = score / 1000000f * 45f * Mathf.Pow(Mathf.Clamp(level, 3, 15), 1.08f) + 40f;
        exp *= gradeBonus;
        exp *= 1f + multiple;

        // With withRanklock the result is only what can still be applied before the rank limit:
        // ranks are walked from the saved state, spending each threshold remainder as the total
        // passes it.
        if (withRanklock)
        {
            CSaveFactory2.PlayerInfo info = CGlobalMgr.SaveMgr.saveData.PlayerInfo;
            int experience = info.Experience;
            int rank = info.Rank;
            if (rank == CGameSetting.getRankLimit())
            {
                return 0;
            }

            int gained = 0;
            // A rank is passed only when the total strictly exceeds its threshold; the leftover is
            // then capped by the current rank's remaining threshold below.
            while (rank + 1 < CGameSetting.getRankLimit())
            {
                int delta = getDeltaExp(rank);
                if (experience + exp > delta)
                {
                    gained += Mathf.Max(delta - experience, 0);
                    exp -= Mathf.Max(delta - experience, 0);
                    experience = 0;
                    rank++;
                }
                else
                {
                    break;
                }
            }
            // The cast truncates the fractional part toward zero.
            gained += (int)Mathf.Min(exp, getDeltaExp(rank) - experience);
            return gained;
        }
        return (int)exp;
    }

    public static int getDeltaExp(int Rank)
    {
        // Rank 0 gives (int)(2000 - e^7.6) = 1 and Rank 100 gives 1999, so thresholds rise steeply
        // from low ranks and level off just under 2000.
        return (int)(2000f - Mathf.Exp(-0.076f * (Rank - 100)));
    }

    public static void addExp(int exp)
    {
        CSaveFactory2.PlayerInfo info = CGlobalMgr.SaveMgr.saveData.PlayerInfo;
        info.Experience += exp;
        // Surplus carries over several ranks in one call; reaching the threshold exactly also
        // promotes, since the test is >=.
        while (info.Experience >= getDeltaExp(info.Rank))
        {
            info.Experience -= getDeltaExp(info.Rank);
            info.Rank++;
        }

        // Overshooting the limit is clamped back to it with experience zeroed.
        if (info.Rank >= CGameSetting.getRankLimit())
        {
            info.Rank = CGameSetting.getRankLimit();
            info.Experience = 0;
        }
        CGlobalMgr.SaveMgr.Save();
    }

    public static bool checkPackageAvailable(string packageName)
    {
        CSaveFactory2.PlayerInfo info = CGlobalMgr.SaveMgr.saveData.PlayerInfo;
        return info.isPackageOwned(packageName);
    }

    /// <summary>
    /// PURCHASE, SHARE_FB and GIFT songs need their package owned, FREE songs need the player's
    /// rank to reach the song's rank, and any other type is unavailable.
    /// </summary>
    public static bool checkSongAvailable(CSongList.SongData sd)
    {
        switch (sd.Type)
        {
            case CSongList.SongType.PURCHASE:
                return checkPackageAvailable(sd.Package);
            case CSongList.SongType.SHARE_FB:
                return checkPackageAvailable(sd.Package);
            case CSongList.SongType.FREE:
                return CGlobalMgr.SaveMgr.saveData.PlayerInfo.Rank >= sd.Rank;
            case CSongList.SongType.GIFT:
                return CGlobalMgr.SaveMgr.saveData.PlayerInfo.isPackageOwned(sd.Package);
            default:
                return false;
        }
    }

    public static void addDoubleExpTime(int second)
    {
        CSaveFactory2.SaveData saveData = CGlobalMgr.SaveMgr.saveData;
        // A negative balance left by checkDoubleExp is cleared first so the new seconds are not
        // reduced by it.
        if (saveData.PlayerInfo.DoubleExpTimeLeft < 0L)
        {
            saveData.PlayerInfo.DoubleExpTimeLeft = 0L;
        }
        saveData.PlayerInfo.DoubleExpTimeLeft += second;
        // The stamp is whole seconds counted from DateTime ticks in UTC.
        saveData.PlayerInfo.LastDoubleEXPTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
        CGlobalMgr.SaveMgr.Save();
    }

    public static void checkDoubleExp()
    {
        CSaveFactory2.SaveData saveData = CGlobalMgr.SaveMgr.saveData;
        long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
        // Time is subtracted only when the clock moved forward; a stamp in the future is simply
        // replaced. The balance can go below zero here.
        if (saveData.PlayerInfo.LastDoubleEXPTime < now)
        {
            saveData.PlayerInfo.DoubleExpTimeLeft -= now - saveData.PlayerInfo.LastDoubleEXPTime;
        }
        saveData.PlayerInfo.LastDoubleEXPTime = now;
    }

    public static bool isFullVersion()
    {
        // Full version means the FullVersion field equals the FULL value held by the same record.
        return CGlobalMgr.SaveMgr.saveData.PlayerInfo.FullVersion == CGlobalMgr.SaveMgr.saveData.PlayerInfo.FULL;
    }
}
