using System;
using System.Collections.Generic;
using GameSparks;
using GameSparks.Api.Requests;
using GameSparks.Core;
using MELROREN.Model;

namespace MELROREN.GameSparks
{
    /// <summary>
    /// The rewards of the tournaments: those of the finished tournaments, which the server keeps until they are claimed and
    /// which are then given (kept in storage in between), and those of each league the player reaches.
    /// </summary>
    public class TournamentRewardsController : GameSparksControllerBase
    {
        private const string ClaimedJsonKey = "Claimed";

        private const string KeyHighestAwardedLeague = "HighestAwardedLeague";
        private const string KeyClaimedRewards = "ClaimedRewards";

        private readonly GameSparksAuthenticator _auth;
        private readonly TournamentController _tournamentController;

        private List<Reward> _pendingRewards = new List<Reward>();
        private List<Reward> _claimedRewards;

        public event Action PendingRewardsChangedEvent;

        public TournamentRewardsController(GameSparksAuthenticator authenticator, TournamentController tournamentController, Dictionary<string, object> storage)
        {
            _auth = authenticator;
            _tournamentController = tournamentController;

            Deserialize(storage);
        }

        // The index of the next league whose rewards are to be given.
        public int HighestAwardedLeague { get; set; }

        public bool HasPendingRewards { get { return _pendingRewards.Count > 0 || _claimedRewards.Count > 0; } }

        public void Initialize()
        {
        }

        public Dictionary<string, object> Serialize()
        {
            var outputStorage = new Dictionary<string, object>();
            StorageHelpers.DictionaryField.Set(outputStorage, KeyHighestAwardedLeague, HighestAwardedLeague);
            StorageHelpers.DictionaryField.Set(outputStorage, KeyClaimedRewards, Reward.SerializeRewardsList(_claimedRewards));
            return outputStorage;
        }

        private void Deserialize(Dictionary<string, object> storage)
        {
            HighestAwardedLeague = StorageHelpers.DictionaryField.Get(storage, 0, KeyHighestAwardedLeague);
            _claimedRewards = Reward.DeserializeRewardsList(storage, KeyClaimedRewards);
        }

        /// <summary>
        /// Takes the rewards the server holds for the player (one set for each finished tournament).
        /// </summary>
        public void GetRewards(List<GSData> pendingRewards)
        {
            _pendingRewards = ToRewards(pendingRewards);

            Utilities.EventTools.Fire(PendingRewardsChangedEvent);
        }

        /// <summary>
        /// Claims the pending rewards at the server; once claimed they are kept until they are given.
        /// </summary>
        public void ClaimRewards(Action<Result> callback)
        {
            if (!_auth.IsLoggedIn)
            {
                Utilities.EventTools.Fire(callback, new Result(GSError.NotLoggedIn));
                return;
            }

            new LogEventRequest_TournamentClaimRewards()
                .SetMaxResponseTimeInSeconds(RequestTimeoutSeconds)
                .Send(response =>
                {
                    var result = FormulateResult(response);

                    if (result.Error == GSError.Other)
                    {
                        LogErrors(response);
                    }

                    if (result.Success)
                    {
                        _claimedRewards.AddRange(ToRewards(response.ScriptData.GetGSDataList(ClaimedJsonKey)));
                        _pendingRewards.Clear();

                        Utilities.EventTools.Fire(PendingRewardsChangedEvent);
                    }

                    Utilities.EventTools.Fire(callback, result);
                });
        }

        /// <summary>
        /// Gives the claimed rewards and returns them.
        /// </summary>
        public List<Reward> StartAwardingTournamentRewards()
        {
            List<Reward> rewards = _claimedRewards;
            _claimedRewards = new List<Reward>();

            rewards.ForEach(reward => reward.Apply());

            Utilities.EventTools.Fire(PendingRewardsChangedEvent);
            return rewards;
        }

        /// <summary>
        /// Gives the rewards of the league the player has gone past.
        /// </summary>
        public void StartAwardingLeagueRewards(int league)
        {
            _tournamentController.CurrentTournament.Leagues[league].Rewards.ForEach(reward => reward.Apply());

            HighestAwardedLeague = league + 1;
        }

        private static List<Reward> ToRewards(List<GSData> rewardDatas)
        {
            var rewards = new List<Reward>();
            if (rewardDatas != null)
            {
                rewardDatas.ForEach(data => rewards.AddRange(League.GSDataToRewards(data)));
            }
            return rewards;
        }
    }
}
