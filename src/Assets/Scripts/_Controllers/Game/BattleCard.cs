using System.Collections.Generic;
using MELROREN.Controller;
using MELROREN.Properties;
using UnityEngine;

namespace MELROREN.Model
{
    /// <summary>
    /// A PlayerCard while it is on the table: its health, its deployment and attack timers, and the one-shot powers it has used.
    /// </summary>
    public class BattleCard : ICard
    {
        /// <summary>
        /// Each trait is claimed at most once while the card stays on the table; a failed claim
        /// adds nothing.
        /// </summary>
        private readonly List<CardProperties.Trait> _claimedPowers = new List<CardProperties.Trait>();
        private float _stunSecondsLeft;
        private float _energizeSecondsLeft;
        private float _currentHealth;

        public BattleCard(PlayerCard original, bool isPlayerCard, int tableIndex)
        {
            OriginalCard = original;
            IsPlayerCard = isPlayerCard;
            // OriginalCard must be set first, since MaxHealth reads it. The value then passes
            // through the clamp in the setter.
            CurrentHealth = MaxHealth;
            // a fresh card attacks as soon as it is deployed
            SecondsSinceLastAttack = AttackCooldownDurationInSeconds;
        }

        #region Properties

        public PlayerCard OriginalCard { get; private set; }

        public CardProperties Properties { get { return OriginalCard.Properties; } }

        public int Level { get { return OriginalCard.Level; } }

        public bool IsPlayerCard { get; private set; }

        public int Attack { get { return OriginalCard.Attack; } }

        public float MaxHealth { get { return OriginalCard.Health; } }

        public float CurrentHealth
        {
            get { return _currentHealth; }
            // Health always stays within 0..MaxHealth. With MaxHealth 100, healing 30 at 90 gives
            // 100, and 20 damage at 10 gives 0.
            set { _currentHealth = Mathf.Clamp(value, 0, MaxHealth); }
        }

        public bool IsDead { get { return CurrentHealth <= 0; } }

        public float SecondsSinceDeployment { get; private set; }

        public float AdditionalDeploymentTime { get; set; }

        public float DeploymentDurationInSeconds { get { return OriginalCard.DeploymentDurationInSeconds + AdditionalDeploymentTime; } }

        public bool IsDeploymentComplete { get { return SecondsSinceDeployment >= DeploymentDurationInSeconds; } }

        public float SecondsSinceLastAttack { get; private set; }

        public float AttackCooldownDurationInSeconds { get { return Properties.AttackSpeedInSeconds; } }

        /// <summary>
        /// Time from the start of an attack to its impact.
        /// </summary>
        public float AttackDurationInSeconds { get { return Properties.AttackDurationInSeconds; } }

        /// <summary>
        /// A stunned card cannot attack, even when its cooldown has run out.
        /// </summary>
        public bool IsAttackCooledDown { get { return SecondsSinceLastAttack >= AttackCooldownDurationInSeconds && !IsStunned; } }

        public bool IsStunned { get { return _stunSecondsLeft > 0; } }

        public float StunDuration { get { return Properties.StunDurationInSeconds; } }

        public int HealAmount { get { return Properties.GetHealAmountAtLevel(Level); } }

        public bool HasRampageTrait { get { return OriginalCard.HasTrait(CardProperties.Trait.Rampage); } }

        public bool HasShieldLeft { get { return HasPowerLeft(CardProperties.Trait.Shield); } }

        public bool HasStunLeft { get { return HasPowerLeft(CardProperties.Trait.Stun); } }

        public bool HasPoisonLeft { get { return HasPowerLeft(CardProperties.Trait.Poison); } }

        /// <summary>
        /// The poison this card inflicts: a new one on each get, since each counts its own ticks.
        /// </summary>
        public DamageOverTime PoisonInfliction
        {
            get { return new DamageOverTime(CardProperties.Trait.Poison, Properties.GetPoisonDamageAtLevel(Level), Properties.PoisonTicks, Properties.PoisonTickDurationInSeconds); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Advances the card's timers by the battle's (scaled, paused-aware) delta time.
        /// </summary>
        public void UpdateTime(float deltaTime)
        {
            SecondsSinceDeployment += deltaTime;
            SecondsSinceLastAttack += deltaTime;
            // Both timers stop at zero, so a long frame never leaves them negative and IsStunned
            // is simply a check above zero.
            _stunSecondsLeft = Mathf.Max(0, _stunSecondsLeft - deltaTime);
            _energizeSecondsLeft = Mathf.Max(0, _energizeSecondsLeft - deltaTime);
        }

        /// <summary>
        /// An attack starts now; the card attacks once per direction in the same frame, so the time passed is not needed.
        /// </summary>
        public void StartAttack(float time)
        {
            SecondsSinceLastAttack = 0;
        }

        public bool CanAttackFromPosition(bool isPlayer, int tableIndex)
        {
            foreach (var dir in OriginalCard.AttackDirections)
            {
                // Player cards count their directions up the table and opponent cards count down.
                // A player card at 1 with direction 1 targets 2, while an opponent card there
                // targets 0.
                int targetIndex = isPlayer ? tableIndex + (int)dir : tableIndex - (int)dir;
                // The card can attack from here if at least one direction lands inside
                // 0..TableDeckSize-1.
                if (targetIndex >= 0 && targetIndex < Constants.TableDeckSize)
                    return true;
            }
            return false;
        }

        public void InflictStun(float seconds)
        {
            // A shorter stun never cuts a longer one. With 2 seconds left, a new 1-second stun
            // leaves 2.
            _stunSecondsLeft = Mathf.Max(_stunSecondsLeft, seconds);
        }

        public bool IsEnergizing()
        {
            return _energizeSecondsLeft > 0;
        }

        public bool ClaimShield()
        {
            return Claim(CardProperties.Trait.Shield, true);
        }

        public bool ClaimStrikeBack()
        {
            return Claim(CardProperties.Trait.StrikeBack, true);
        }

        public bool ClaimStun()
        {
            return Claim(CardProperties.Trait.Stun, true);
        }

        public bool ClaimPoison()
        {
            return Claim(CardProperties.Trait.Poison, true);
        }

        public bool ClaimRevive()
        {
            // Revive, Drain, Ambush and Energize need a deployed card. Before deployment the claim
            // fails and the power stays unused.
            return Claim(CardProperties.Trait.Revive, IsDeploymentComplete);
        }

        public bool ClaimDrain()
        {
            return Claim(CardProperties.Trait.Drain, IsDeploymentComplete);
        }

        public bool ClaimAmbush()
        {
            return Claim(CardProperties.Trait.Ambush, IsDeploymentComplete);
        }

        public bool ClaimEnergize()
        {
            if (!Claim(CardProperties.Trait.Energize, IsDeploymentComplete))
                return false;
            // The energize timer starts only when the claim succeeds.
            _energizeSecondsLeft = Properties.EnergizeDurationInSeconds;
            return true;
        }

        /// <summary>
        /// Heals the card at targetIndex once, if this card heals in its direction. Opponent cards face the other way, so their directions are mirrored.
        /// </summary>
        public bool ClaimHeal(int healerIndex, int targetIndex)
        {
            // The offset is turned into a direction. A player healer at 2 with its target at 3
            // gives 1, and an opponent healer at 2 with its target at 1 also gives 1.
            var direction = (CardProperties.Direction)(IsPlayerCard ? targetIndex - healerIndex : healerIndex - targetIndex);
            return Claim(CardProperties.Trait.Heal, OriginalCard.HealDirections.Contains(direction));
        }

        /// <summary>
        /// Removes the powers this card has used from the given traits.
        /// </summary>
        public void RemoveClaimedPower(List<CardProperties.Trait> traits)
        {
            // The list is changed in place. Every entry of a claimed trait is removed, including
            // duplicates.
            traits.RemoveAll(_claimedPowers.Contains);
        }

        private bool HasPowerLeft(CardProperties.Trait trait)
        {
            return OriginalCard.HasTrait(trait) && !_claimedPowers.Contains(trait);
        }

        private bool Claim(CardProperties.Trait trait, bool condition)
        {
            // If the condition is false, the trait is not recorded, so it can still be claimed
            // later.
            if (!condition || !HasPowerLeft(trait))
                return false;
            _claimedPowers.Add(trait);
            return true;
        }

        #endregion
    }
}
