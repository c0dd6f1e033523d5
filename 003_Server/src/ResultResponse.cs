/*
 * Parses a result string of the form ids|myGold|odds|winnings into per-reel symbol lists and three
 * integers, where ids holds nine comma-separated values. Any malformed or short input returns
 * null.
 */
using System;
using System.Collections.Generic;

public class ResultResponse
{
    public List<int>[] ids = new List<int>[3];
    public int myGold;
    public int odds;
    public int winnings;

    public static ResultResponse Parse(string result)
    {
        try
        {
            ResultResponse resultResponse = new ResultResponse();
            string[] outerStr = result.Split(new char[] { '|' });

            string[] ids = outerStr[0].Split(new char[] { ',' });
            for (int i = 0; i < 3; i++)
            {
                resultResponse.ids[i] = new List<int>();

                for (int j = 0; j < 3; j++)
                {
                    // ids are row-major, so reel i takes entries i, i+3 and i+6; for
                    // "1,2,3,4,5,6,7,8,9", reel 0 gets 1, 4, 7.
                    resultResponse.ids[i].Add(int.Parse(ids[j * 3 + i]));
                }
            }

            resultResponse.myGold = int.Parse(outerStr[1]);
            resultResponse.odds = int.Parse(outerStr[2]);
            resultResponse.winnings = int.Parse(outerStr[3]);

            return resultResponse;

        }
        catch(Exception)
        {
        }
        return null;
    }
}
