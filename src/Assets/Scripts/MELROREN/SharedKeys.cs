/*
 * Maps a fixed app identifier to the localization keys and tip texts that differ between app
 * variants, and resolves them through the Localization library. Every public getter indexes its
 * dictionary with the constant Id, so changing the variant means changing that one constant, and
 * each dictionary must hold an entry for it or the indexer throws KeyNotFoundException. Composite
 * texts such as the welcome message format one localized template with the results of the other
 * getters. Tips are stored as delegates, so their text is fetched only when a caller invokes them,
 * not when the class is initialized.
 */
using System;
using System.Collections.Generic;
using static Assets.Scripts.MELROREN.AppData;
using IXBERO.Localization;
using MELROREN.Controller;
using MELROREN.Properties;
using static Assets.Scripts.MELROREN.AppData.AppIdentifier;
using RawString = IXBERO.Localization.Localization.RawString;

namespace MELROREN
{
    public static class SharedKeys
    {
        /// <summary>
        /// Selects the variant for every lookup below; with BACS, GetTitle looks up "battle_cards"
        /// and GetCreatureTypePlural looks up "animals".
        /// </summary>
        private const AppIdentifier Id = BACS;

        /// <summary>
        /// Full-title keys reuse the identifier's own name as the key string, unlike the
        /// short-title keys in titleKeys.
        /// </summary>
        private static readonly Dictionary<AppIdentifier, string> titleFullKeys = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "CALROFEN"},
            {BACS, "BACS"},
            {DAFA, "DAFA"},
            {DADA, "DADA"}
        };

        private static readonly Dictionary<AppIdentifier, string> titleKeys = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "deck_adventures"},
            {BACS, "battle_cards"},
            {DAFA, "dragon_league"},
            {DADA, "jurassic_dinosaur"}
        };

        /// <summary>
        /// Singular and plural are separate keys rather than one derived from the other, and
        /// CALROFEN and BACS map to the same pair.
        /// </summary>
        private static readonly Dictionary<AppIdentifier, string> creatureTypeSingularKeys = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "animal"},
            {BACS, "animal"},
            {DAFA, "minion"},
            {DADA, "dinosaur"}
        };

        private static readonly Dictionary<AppIdentifier, string> creatureTypePluralKeys = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "animals"},
            {BACS, "animals"},
            {DAFA, "minions"},
            {DADA, "dinosaurs"},
        };

        /// <summary>
        /// All four identifiers map to the same key, so the variant shows only through the
        /// arguments GetWelcomeMessage inserts into it.
        /// </summary>
        private static readonly Dictionary<AppIdentifier, string> welcomeMessage = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "calrofen_welcome"},
            {BACS, "calrofen_welcome"},
            {DAFA, "calrofen_welcome"},
            {DADA, "calrofen_welcome"},
        };

        /// <summary>
        /// DAFA and DADA use the key ending in "_a", CALROFEN and BACS the plain one;
        /// tutorialCounterHighAttack below splits the variants the same way.
        /// </summary>
        private static readonly Dictionary<AppIdentifier, string> tutorialAbilityRampage = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "tutorial_ability_rampage"},
            {BACS, "tutorial_ability_rampage"},
            {DAFA, "tutorial_ability_rampage_a"},
            {DADA, "tutorial_ability_rampage_a"}
        };

        private static readonly Dictionary<AppIdentifier, string> tutorialCounterHighAttack = new Dictionary<AppIdentifier, string>
        {
            {CALROFEN, "tutorial_battle_counter_high_attack_speed"},
            {BACS, "tutorial_battle_counter_high_attack_speed"},
            {DAFA, "tutorial_battle_counter_high_attack_speed_a"},
            {DADA, "tutorial_battle_counter_high_attack_speed_a"}
        };

        /// <summary>
        /// Wraps the looked-up key with Localization.Key; for BACS the key is "animal".
        /// </summary>
        public static RawString GetCreatureTypeSingular()
        {
            return Localization.Key(creatureTypeSingularKeys[Id]);
        }

        public static RawString GetCreatureTypePlural()
        {
            return Localization.Key(creatureTypePluralKeys[Id]);
        }

        /// <summary>
        /// Short-title key; for BACS this is "battle_cards", while GetFullTitle uses "BACS".
        /// </summary>
        public static RawString GetTitle()
        {
            return Localization.Key(titleKeys[Id]);
        }

        public static RawString GetFullTitle()
        {
            return Localization.Key(titleFullKeys[Id]);
        }

        /// <summary>
        /// Formats the welcome template with three arguments in this order: singular creature noun,
        /// plural creature noun, full title, so the template's placeholders must expect that order.
        /// </summary>
        public static RawString GetWelcomeMessage()
        {
            return Localization.Format(Localization.Key(welcomeMessage[Id]), new [] {GetCreatureTypeSingular(), GetCreatureTypePlural(), GetFullTitle()});
        }

        /// <summary>
        /// Formats the counter tutorial with the card's localized name first and the singular
        /// creature noun second; properties is passed straight to
        /// CalrofenLocalizations.GetCardName.
        /// </summary>
        public static RawString GetTutorialCounterHighAttack(CardProperties properties)
        {
            return Localization.Format(Localization.Key(tutorialCounterHighAttack[Id]), new[] { CalrofenLocalizations.GetCardName(properties), GetCreatureTypeSingular() });
        }

        /// <summary>
        /// Returns the bare key string rather than a RawString, leaving the caller to localize or
        /// format it.
        /// </summary>
        public static string GetTutorialAbilityRampageKey()
        {
            return tutorialAbilityRampage[Id];
        }

        /// <summary>
        /// Each entry is a delegate, so nothing is localized until a caller invokes it. BACS, DAFA
        /// and DADA each list 14 tips, adding Stun and Poison to the 12 that CALROFEN lists, and
        /// the last two entries of every list are plain keys rather than trait explanations.
        /// </summary>
        private static readonly Dictionary<AppIdentifier, List<Func<RawString>>> tipsAndTricksList = new Dictionary<AppIdentifier, List<Func<RawString>>>
        {
            {
                CALROFEN, new List<Func<RawString>>
                {
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.StrikeBack),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Shield),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.MultipleAttackDirections),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Heal),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Ambush),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.FastAttacker),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Revive),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Rampage),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Energize),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Drain),
                    () => Localization.Key("tutorial_ability_careful"),
                    () => Localization.Key("tutorial_ability_traits_advantage")
                }
            },
            {
                BACS, new List<Func<RawString>>
                {
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.StrikeBack),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Shield),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.MultipleAttackDirections),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Heal),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Ambush),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.FastAttacker),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Revive),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Rampage),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Energize),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Drain),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Stun),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Poison),
                    () => Localization.Key("tutorial_ability_careful"),
                    () => Localization.Key("tutorial_ability_traits_advantage")
                }
            },
            {
                DAFA, new List<Func<RawString>>
                {
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.StrikeBack),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Shield),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.MultipleAttackDirections),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Heal),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Ambush),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.FastAttacker),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Revive),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Rampage),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Energize),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Drain),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Stun),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Poison),
                    () => Localization.Key("tutorial_ability_careful"),
                    () => Localization.Key("tutorial_ability_traits_advantage")
                }
            },
            {
                DADA, new List<Func<RawString>>
                {
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.StrikeBack),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Shield),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.MultipleAttackDirections),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Heal),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Ambush),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.FastAttacker),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Revive),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Rampage),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Energize),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Drain),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Stun),
                    () => CalrofenLocalizations.GetTraitExplanation(CardProperties.Trait.Poison),
                    () => Localization.Key("tutorial_ability_careful"),
                    () => Localization.Key("tutorial_ability_traits_advantage")
                }
            }
        };

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller that adds, removes or reorders
        /// items changes what every later call sees.
        /// </summary>
        public static List<Func<RawString>> GetTipsAndTricksList()
        {
            return tipsAndTricksList[Id];
        }
    }
}
