/*
 * Builds the Parse query for Quest1Instance objects, with the three pointer fields fetched in the
 * same request.
 */
using Parse;
using UnityEngine;

public class QuestQuery {

    public static ParseQuery<ParseObject> QuestRetrieveQuery()
    {
        ParseQuery<ParseObject> query = ParseObject.GetQuery("Quest1Instance");

        return query
            .Include("messageLogPO")
            .Include("playersPO")
            .Include("playersJoinedPO");
    }
}
