/*
 * Holds the two BattlePlayer sides of a battle, plus a Time field initialized to null.
 */
using UnityEngine;
using MELROREN.Model;
using MELROREN.Properties;

namespace MELROREN.Controller
{
	public class BattleStatistics
	{
		public BattlePlayer Player { get; set; }
		public BattlePlayer Opponent { get; set; }

		public Time time = null;

	}
}
