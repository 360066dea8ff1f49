using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.DataBinding.Core;

namespace BrataRen.ALDATIA
{
    public static class PlayerUtils
    {
        public static GameData GetGame()
        {
            return (GameData)Context.GetInstance().GetData("game_context", "game_data");
        }

        public static void UpdateContext()
        {
            PlayerData player = GetGame().player;
            ContextManager.Inst.Set("stage", player.stageLevel);
            ContextManager.Inst.Set("gold", player.gold);
            ContextManager.Inst.Set("diamonds", player.diamonds);
            ContextManager.Inst.Set("xp", player.xp);
            ContextManager.Inst.Set("stars", player.stars);
        }

        public static void UpdateHealthContext(int health)
        {
            ContextManager.Inst.Set("health", health);
        }

        public static void CreateWorld()
        {
            PlayerData player = GetGame().player;
            GetGame().world = new WorldData
            {
                stage = new StageData { level = player.stageLevel, waveCount = 3, commanderHealth = player.commander.wall.health }
            };
        }

        /// <summary>
        /// Moves the player to the next stage and pays the stage's tournament stars.
        /// </summary>
        public static void AdvanceStage()
        {
            PlayerData player = GetGame().player;
            player.stars += CalcUtils.CalculateTP(player.stageLevel) * Constants.TOURNAMENT_STAR_MULTIPLIER;
            player.stageLevel++;
            UpdateContext();
            GameServices.GetTournamentService().UpdatePlayerProfileData();
        }

        /// <summary>
        /// Stores the game without its world and writes the store to disk.
        /// </summary>
        public static void Save()
        {
            GameData game = GetGame();
            WorldData world = game.world;
            game.world = null;
            GameServices.GetDB().SetString(Constants.SAVE_GAME_KEY, UnityEngine.JsonUtility.ToJson(game), true);
            game.world = world;
        }

        public static void EarnCurrency(int amount, Currency currency, bool updateContext)
        {
            if (currency == Currency.Soft)
            {
                GetGame().player.gold += amount;
            }
            else
            {
                GetGame().player.diamonds += amount;
            }
            if (updateContext)
            {
                UpdateContext();
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the player has too little.
        /// </summary>
        public static bool SpendCurency(int amount, Currency currency)
        {
            PlayerData player = GetGame().player;
            if ((currency == Currency.Soft ? player.gold : player.diamonds) < amount)
            {
                return false;
            }
            EarnCurrency(-amount, currency, true);
            return true;
        }

        public static void SetDidIAP(bool value, bool save)
        {
            GetGame().player.didIAP = value;
            if (save)
            {
                Save();
            }
        }

        public static bool DidIAP()
        {
            return GetGame().player.didIAP;
        }

        public static void SetXPTo(int value, bool updateContext)
        {
            GetGame().player.xp = value;
            if (updateContext)
            {
                UpdateContext();
            }
        }

        /// <summary>
        /// The units' damage plus the damage of the commander's heroes.
        /// </summary>
        public static int GetTotalArmyDamage()
        {
            CommanderData commander = GetGame().player.commander;
            return GetGame().player.units.Sum(u => u.damage)
                + (commander.frontlineHero != null ? commander.frontlineHero.Damage : 0)
                + (commander.backsideHero != null ? commander.backsideHero.Damage : 0);
        }

        public static void RemoveLastChest()
        {
            var chests = GetGame().player.chests;
            if (chests.Count > 0)
            {
                chests.RemoveAt(chests.Count - 1);
            }
        }

        public static int GetCurrentStage()
        {
            return GetGame().player.stageLevel;
        }

        public static bool HaveEnoughStarForTournament()
        {
            return GetGame().player.stars > Constants.TOURNAMENT_STAR_LIMIT;
        }

        public static bool CanUnlockMagicWell()
        {
            PlayerData player = GetGame().player;
            return player.commander.magicWell.currentTier == (int)MagicWellTierType.None
                && player.stageLevel > Constants.NUMBER_OF_FIXED_STAGES;
        }

        public static void OnboardMagicWell()
        {
            GetGame().player.commander.magicWell.currentTier = (int)MagicWellTierType.Tier1;
        }
    }
}
