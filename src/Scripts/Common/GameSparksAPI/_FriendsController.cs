/*
 * Handles the player's friend invite code and adding friends through GameSparks log event
 * requests. Invite codes are cached in a dictionary keyed by user id. That dictionary is loaded
 * from one key of a storage dictionary and written back under the same key, so a cached code is
 * returned without contacting the server. Both operations check login state before sending
 * (AddFriend first checks SDK availability). Each response is mapped through FormulateResult into
 * a typed result that is handed to the caller's callback. A successful add also raises
 * OnFriendsChanged after that callback.
 */
using System;
using System.Collections.Generic;
using GameSparks;
using MELROREN.Utilities;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace MELROREN.GameSparks
{
    public class FriendsController : GameSparksControllerBase
    {
        /// <summary>
        /// Raised only after a successful AddFriend, and only once that call's own callback has
        /// already fired.
        /// </summary>
        public event Action OnFriendsChanged;

        /// <summary>
        /// InviteCode is string.Empty on every failure path of GetInviteCode.
        /// </summary>
        public class InviteCodeResult : GameSparksControllerBase.Result
        {
            public InviteCodeResult(GSError error, string inviteCode) : base(error)
            {
                InviteCode = inviteCode;
            }

            public string InviteCode { get; private set; }
        }

        /// <summary>
        /// FriendName is null on every failure path of AddFriend.
        /// </summary>
        public class AddFriendResult : GameSparksControllerBase.Result
        {
            public AddFriendResult(GSError error, string friendName) : base(error)
            {
                FriendName = friendName;
            }

            public string FriendName { get; private set; }
        }

        const string InviteCodesKey = "InviteCodes";
        const string FriendNameJsonKey = "FriendName";
        const string InviteCodeJsonKey = "FriendCode";

        GameSparksAuthenticator Authenticator { get; set; }

        /// <summary>
        /// Keyed by Authenticator.UserId, so codes for several accounts can sit side by side;
        /// Deserialize replaces the whole dictionary.
        /// </summary>
        Dictionary<string, string> _inviteCodes = new Dictionary<string, string>();

        public FriendsController(Dictionary<string, object> storage, GameSparksAuthenticator authenticator)
        {
            Authenticator = authenticator;

            Deserialize(storage);
        }

        void Deserialize(Dictionary<string, object> storage)
        {
            _inviteCodes = StorageHelpers.SubDictionary.Get(storage, new Dictionary<string, string>(), InviteCodesKey);
        }

        public Dictionary<string, object> Serialize()
        {
            var result = new Dictionary<string, object>();

            // Uses the same InviteCodesKey that Deserialize reads, so passing this output back to
            // the constructor restores the cache.
            StorageHelpers.SubDictionary.Set(result, InviteCodesKey, _inviteCodes);

            return result;
        }

        public void GetInviteCode(Action<InviteCodeResult> callback)
        {
            // Login is checked first, so the cache lookup below relies on Authenticator.UserId
            // only for a logged-in user.
            if (!Authenticator.IsLoggedIn)
            {
                EventTools.Fire(callback, new InviteCodeResult(GSError.NotLoggedIn, string.Empty));
                return;
            }

            // A cache hit answers at once without a request; once stored, a code is never fetched
            // again.
            if (_inviteCodes.ContainsKey(Authenticator.UserId))
            {
                EventTools.Fire(callback, new InviteCodeResult(GSError.None, _inviteCodes[Authenticator.UserId]));
                return;
            }

            new LogEventRequest_GetFriendCode()
                .Send(response =>
            {
                var result = FormulateResult(response);
                // Only GSError.Other is logged; other errors reach the callback without a log
                // entry.
                if (result.Error == GSError.Other)
                {
                    LogErrors(response);
                }

                // A failed request and a successful one without script data both end here with an
                // empty code, and nothing is cached.
                if (!result.Success || null == response.ScriptData)
                {
                    EventTools.Fire(callback, new InviteCodeResult(result.Error, string.Empty));
                    return;
                }

                // A response whose script data lacks the code key is reported as GSError.Other.
                if (!response.ScriptData.ContainsKey(InviteCodeJsonKey))
                {
                    result = new GameSparksControllerBase.Result(GSError.Other);
                    EventTools.Fire(callback, new InviteCodeResult(result.Error, string.Empty));
                    return;
                }

                var inviteCodeResult = new InviteCodeResult(GSError.None, response.ScriptData.GetString(InviteCodeJsonKey));
                // The code is cached before the callback fires, so a GetInviteCode call made
                // inside the callback is answered from the cache.
                _inviteCodes[Authenticator.UserId] = inviteCodeResult.InviteCode;
                EventTools.Fire(callback, inviteCodeResult);
            });
        }

        public void AddFriend(string friendCode, Action<AddFriendResult> callback = null)
        {
            // Availability is tested before login, so an offline client gets NoConnection even
            // when it is also logged out.
            if (!global::GameSparks.Core.GS.Available)
            {
                EventTools.Fire(callback, new AddFriendResult(GSError.NoConnection, null));
                return;
            }

            if (!Authenticator.IsLoggedIn)
            {
                EventTools.Fire(callback, new AddFriendResult(GSError.NotLoggedIn, null));
                return;
            }

            new LogEventRequest_AddFriend()
                .Set_FriendCode(friendCode)
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Send(response =>
            {
                var result = FormulateResult(response);
                if( result.Error == GSError.Other )
                    LogErrors(response);

                if (!result.Success)
                {
                    EventTools.Fire(callback, new AddFriendResult(result.Error, null));
                    return;
                }

                GSData scriptData = response.ScriptData;
                if (scriptData == null)
                {
                    UnityEngine.Debug.LogError("No script data in the response of AddFriend with FriendCode '" + friendCode + "'");
                    EventTools.Fire(callback, new AddFriendResult(GSError.Other, null));
                    return;
                }

                string friendName = scriptData.GetString(FriendNameJsonKey);
                // A missing or empty display name counts as a failure even though the server
                // reported success, and OnFriendsChanged is not raised.
                if( String.IsNullOrEmpty(friendName) )
                {
                    UnityEngine.Debug.LogError("User with friendCode '" + friendCode + "' seems to have no display name");
                    EventTools.Fire(callback, new AddFriendResult(GSError.Other, null));
                    return;
                }

                EventTools.Fire(callback, new AddFriendResult(GSError.None, friendName));

                EventTools.Fire(OnFriendsChanged);
            });
        }
    }
}
