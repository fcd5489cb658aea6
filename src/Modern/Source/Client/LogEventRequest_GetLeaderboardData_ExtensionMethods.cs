/*
 * Adds bool overloads for AroundMe and FriendsOnly. Each wraps the flag in a GSRequestData under
 * the key "value" and forwards it to the existing data-taking setter, returning the request so the
 * fluent chain continues.
 */
using GameSparks.Api.Requests;
using GameSparks.Core;

namespace MELROREN.GameSparks
{
  public static class LogEventRequest_GetLeaderboardData_ExtensionMethods
  {
    const string BoolValueKey = "value";

    public static LogEventRequest_GetLeaderboardData Set_AroundMe(this LogEventRequest_GetLeaderboardData request, bool value)
    {
      return request.Set_AroundMe(new GSRequestData().AddBoolean(BoolValueKey, value));
    }

    public static LogEventRequest_GetLeaderboardData Set_FriendsOnly(this LogEventRequest_GetLeaderboardData request, bool value)
    {
      return request.Set_FriendsOnly(new GSRequestData().AddBoolean(BoolValueKey, value));
    }
  }
}
