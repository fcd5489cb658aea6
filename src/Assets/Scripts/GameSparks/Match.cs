/*
 * Holds one online match's id and opponent, with a Started flag that begins false and is set once
 * by Start and never cleared.
 */
using GameSparks.Core;
using MELROREN.Model;
using MELROREN.Controller;
using GameSparks.RT;

namespace MELROREN.GameSparks
{
	public class Match
	{
		public Match(string id, OnlinePlayer opponent)
		{
			Id = id;
			Opponent = opponent;
			Started = false;
		}

		public bool Started { get; private set; }
		public string Id { get; private set; }
		public OnlinePlayer Opponent { get; private set; }

		public void Start()
		{
			Started = true;
		}
	}
}
