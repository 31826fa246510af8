/*
 * Estimates leaderboard positions from a score. Both methods expect topValues to hold the ten best
 * scores in descending order, rangeList to hold eleven descending bounds that split the board into
 * ten equal rank slices, and total to be the board size. A score above the tenth best takes its
 * top-ten place, and any other score is placed by linear interpolation inside its slice.
 */
using System;
using UnityEngine;

public class ApiUtils
{

    public ApiUtils()
    {

    }

    /// <summary>
    /// Example: total 1000 gives perTrunk 100. With rangeList[0] 1000, rangeList[1] 900 and value
    /// 950, slice 1 matches, trunkSize is 1, the inner loop stops at current 50, and the rank is
    /// 100 - 50 = 50. A value of 1000 passes every step and gets 0, and a value below rangeList[10]
    /// gets total.
    /// </summary>
    public static int GetMyEstimateRank(int value, int[] rangeList, int total, int[] topValues)
    {
        int result = total;
        if (value >= topValues[9])
        {
            for (int i = 0; i < 10; i++)
            {
                if (value > topValues[i])
                {
                    return i;
                }
            }
        }
        int perTrunk = total / 10;
        for (int i = 1; i < 11; i++)
        {
            if (value >= rangeList[i])
            {
                float trunkSize = (rangeList[i - 1] - rangeList[i]) / (float)perTrunk;
                for (int current = 0; current < perTrunk; current++)
                {
                    if (value <= rangeList[i] + trunkSize * current)
                    {
                        result = total / 10 * (i - 1) + (perTrunk - current);
                        return result;
                    }
                }
                return total / 10 * (i - 1);
            }
        }
        return result;
    }


    public static int GetPVPOpponentIndex(int myStrength, int[] rangeList, int total, int[] topValues, int difficulty)
    {
        int result = total - 1;
        // Random.Range(0, 40) adds 0 to 39, so difficulty 0 targets 61 to 100 below the player's
        // strength and difficulty 3 targets 20 to 59 above it.
        int value = myStrength + difficulty * 40 - 100 + UnityEngine.Random.Range(0, 40);
        if (value >= topValues[9])
        {
            for (int i = 0; i < 10; i++)
            {
                if (value > topValues[i])
                {
                    result = i;
                    if(result>0 && result < total -1) {
                        // Random.Range(0, 3) moves an inner index by -1, 0 or +1, which keeps it
                        // within 0 to total - 1.
                        result = result - 1 + UnityEngine.Random.Range(0, 3);
                    }
                    return result;
                }
            }
        }
        int perTrunk = total / 10;
        for (int i = 1; i < 11; i++)
        {
            if (value >= rangeList[i])
            {
                float trunkSize = (rangeList[i - 1] - rangeList[i]) / (float)perTrunk;
                for (int current = 0; current < perTrunk; current++)
                {
                    if (value <= rangeList[i] + trunkSize * current)
                    {
                        result = total / 10 * (i - 1) + (perTrunk - current);
                        if(result>0 && result < total -1) {
                            result = result - 1 + UnityEngine.Random.Range(0, 3);
                        }
                        return result;
                    }
                }
                return total / 10 * (i - 1);
            }
        }
        if(result>0 && result < total -1) {
            result = result - 1 + UnityEngine.Random.Range(0, 3);
        }
        return result;
    }
}
