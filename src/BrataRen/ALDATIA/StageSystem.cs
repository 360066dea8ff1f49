/*
 * Runs every frame to decide how a stage ends. It handles the commander's death once, detects
 * completion when all waves are spent and the field is empty, and otherwise moves the status from
 * PLAYER_ATTACK_OVER to ENEMIES_SPAWNING. Both endings pay the currency of any remaining enemies
 * into the stage chest and reward it before handing control to Main. Game data is fetched each
 * frame from the "game_context" context built in Main.InitializeGame.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Services.AudioService;
using UnityEngine;
using Entitas;
namespace BrataRen.ALDATIA
{    
    public class StageSystem : IExecuteSystem, ISetPool
    {
        private Pool pool;

        /// <summary>
        /// Set once the death branch has run, so loss handling is not repeated on later frames
        /// while the commander stays dead.
        /// </summary>
        private bool isRewarded;
        public StageSystem() { }

        public void SetPool(Pool pool)
        {
            this.pool = pool;
        }
        public void Execute()
        {
            GameData gameData = (GameData)Context.GetInstance().GetData("game_context", "game_data");

            if (pool.commanderEntity.isDead && !isRewarded) // player is dead
            {
                UpdateStageChest();
                StageUtils.RewardChest();

                if(pool.commanderEntity.hasHitWave)
                {
                    StageUtils.SetDeathWave(pool.commanderEntity.hitWave.value);
                }

                // Players below stage level 3 get a retry popup, their XP set to 0, and any chest
                // dropped this stage taken back. From level 3 on, a loss triggers "stage_failed"
                // and ends the game.
                if (gameData.player.stageLevel < 3)
                {
                    
                    Main.GetInstance().OpenTryAgainPopup();
                    PlayerUtils.SetXPTo(0, true);
                    if(StageUtils.IsChestDropped())
                    {
                        PlayerUtils.RemoveLastChest();
                        gameData.world.stage.isChestDropped = false;
                    }
                }
                else
                {
                    TutorialController.context.AddTrigger("stage_failed");
                    Main.GetInstance().GameOver();
                }
                Debug.Log("Chest Set Is Rewarded");
                
                isRewarded = true;

                GameServices.GetAudioService().PlayEffect("levellost", 1f, 1f, false);

                // Fast forward is turned off and the status becomes STAGE_ENDED only after the
                // menus and rewards above are handled.
                pool.enableFastForward = false;
                pool.ReplaceGameStatus(GameStatus.STAGE_ENDED);
            }
            else if (gameData.world.stage.currentWaveIndex >= gameData.world.stage.waveCount
                && pool.GetGroup(GameMatcher.Enemy).count == 0
                && pool.GetGroup(GameMatcher.Unit).count == 0
                && (StageUtils.IsKeyAnimationFinished()||!StageUtils.IsChestDropped()))
                {

                // This branch requires every wave to be spawned, no enemies or units left, and, if
                // a chest dropped, its key animation finished. Stages 1 and 2 also fire their
                // tutorial triggers.
                if(gameData.world.stage.level == 1)
                {
                    TutorialController.context.AddTrigger("first_stage_completed");
                }
                else if (gameData.world.stage.level == 2)
                {
                    TutorialController.context.AddTrigger("second_stage_completed");
                }

                // The enemy group is empty on this path, so UpdateStageChest adds 0 here.
                UpdateStageChest();
                StageUtils.RewardChest();
                Main.GetInstance().StageCompleted();
                PlayerUtils.AdvanceStage();

                // If the stage ended right after an attack, the status still advances to
                // ENEMIES_SPAWNING, the same as in the final branch.
                if(pool.gameStatus.value == GameStatus.PLAYER_ATTACK_OVER)
                {
                    pool.ReplaceGameStatus(GameStatus.ENEMIES_SPAWNING);
                }
                pool.enableFastForward = false;
                Debug.Log("NEXT STAGE: " + gameData.world.stage.level);
            }
            else if(pool.gameStatus.value == GameStatus.PLAYER_ATTACK_OVER)
            {
                pool.ReplaceGameStatus(GameStatus.ENEMIES_SPAWNING);
            }
        }

        /// <summary>
        /// Sums currencyReward over the enemies still in the pool. For example, two enemies worth 3
        /// and 5 add 8 to the chest.
        /// </summary>
        private void UpdateStageChest()
        {
            Group groupEnemies = pool.GetGroup(GameMatcher.Enemy);
            int rewards = 0;
            foreach (var entity in groupEnemies.GetEntities())
            {
                rewards += entity.enemy.data.currencyReward;
            }

            StageUtils.AddSoftCurrencyToChest(rewards);
        }
    }
}
