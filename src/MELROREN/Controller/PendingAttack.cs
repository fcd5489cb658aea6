/*
 * Models attacks in progress between battle players. A plain attack finishes once its card's
 * attack duration has elapsed since StartTime. The two subclasses override the damage rule, and
 * RecurringAttack also delegates its finish test to a DamageOverTime that counts down remaining
 * ticks.
 */
using MELROREN.Properties;
using UnityEngine;
using MELROREN.Model;

namespace MELROREN.Controller
{
	public class PendingAttack
	{
		public BattlePlayer Attacker { get; set;}
		public BattlePlayer Defender { get; set;}
		public int FromIndex { get; set;}
		public int ToIndex { get; set;}
		public float StartTime { get; set;}
		public BattleCard AttackingCard { get; set;}
		public BattleCard DefendingCard { get; set;}
		public float CardHealthAtImpact { get; set;}
		public bool IsAttackingPlayer { get; set;}
		public bool StunDefender { get; set;}
		public bool PoisonDefender { get; set;}
		public DamageOverTime DamageOverTime { get; set; }

		public virtual bool IsFinished(float currentTime) {
			return currentTime - StartTime >= AttackingCard.AttackDurationInSeconds;
		}

		public virtual float Damage { get{ return AttackingCard.Attack; } }
	}

	public class RampageAttack : PendingAttack {
		/// <summary>
		/// With an attack of 7 and a defender health at impact of 4, this yields 3.
		/// </summary>
		public override float Damage { get{ 
				return base.Damage - CardHealthAtImpact;
			} 
		}
	}

	public class RecurringAttack : PendingAttack {

		public override bool IsFinished(float currentTime) {
			return DamageOverTime.IsFinished (currentTime - StartTime);
		}

		public override float Damage { get{ 
				return DamageOverTime.DamagePerTick;
			} 
		}
	}

	public class DamageOverTime {
		public CardProperties.Trait Trait { get; private set;}
		public int DamagePerTick { get; private set;}
		public float Duration { get; private set; }

		private readonly float _duration;
		private int _ticksLeft;
		private readonly float _tickDuration;

		public DamageOverTime(CardProperties.Trait trait, int damage, int ticks, float tickDuration) {
			// Ticks minus one are counted as remaining. For example, ticks 3 with tickDuration 1
			// gives _ticksLeft 2 and a duration of 3.
			_ticksLeft = ticks - 1;
			_tickDuration = tickDuration;
			_duration = ticks * _tickDuration;

			Trait = trait;
			DamagePerTick = damage;
			Duration = ticks * _tickDuration;
		}

		public bool TargetSpecific () {
			return true;
		}

		public bool DealDamage(float timePassed) 
		{
			// In that example, IsFinished becomes true once 3 - t < 2, that is, after t = 1. Each
			// decrement moves the threshold one tick later, and once no ticks are left this never
			// returns true again.
			var dealDamage = IsFinished (timePassed) && _ticksLeft > 0;
			if (dealDamage) {
				_ticksLeft--;
			}
			return dealDamage;
		}

		public bool IsFinished (float timePassed) 
		{
			return _duration - timePassed < _ticksLeft * _tickDuration;
		}
	}
}
