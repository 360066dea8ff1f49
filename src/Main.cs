/*
 * A scene-level controller reached through the static GetInstance. Awake boots the game services
 * and, when needed, the game data, object pool and Entitas pools, and can start the game right
 * away. Play creates a "Game" object carrying a GameController, sliding the background down first
 * unless restarting. Each way out of a stage (GameOver, StageCompleted, Restart,
 * OpenTryAgainPopup, BackToTheMenu) destroys that object and the "Game Views" container before
 * showing the next menu. LeanTween drives the background and cloud motion, and isDestroyingTweens
 * limits the global tween cancel to once between Play calls.
 */
using MenuSystem;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using BrataRen.Framework.Context;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Bridge;
using BrataRen.ALDATIA;

public class Main : MonoBehaviour
{
    public MenuManager menuManager;

    /// <summary>
    /// The current run's root object. Play creates it, and destroyGame or OpenTryAgainPopup
    /// destroys it.
    /// </summary>
    private GameObject game;

    /// <summary>
    /// Set in Awake, so GetInstance returns null before then.
    /// </summary>
    private static Main instance;

    /// <summary>
    /// Local Y targets for the background: bgDown when a run starts, bgTop when a run is torn down
    /// other than by a restart.
    /// </summary>
    private float bgTop = 701.4f;
    private float bgDown = -582f;

    public GameObject inputControllerGO;

    public GameObject background;
    public GameObject EntranceImage;
    public GameObject StoreBuilding;
    public GameObject[] Clouds;
    public GameObject gameLogo;
    public StandaloneInputModule inputModule;
    public InputController inputController;

    /// <summary>
    /// Play clears this flag and destroyGame sets it, so LeanTween.cancelAll runs once per run
    /// however many teardowns follow.
    /// </summary>
    private bool isDestroyingTweens;

    public static Main GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;

        // InitializeGame runs only when GameServices.Initialize returns false.
        bool initFinished = GameServices.Initialize();

        if (!initFinished)
        {
            InitializeGame();
        }
        // A stored non-zero game_index starts the game directly from Awake.
        int index = GameServices.GetDB().GetInt("game_index",0);
        if(index != 0)
        {
            StartGame();
        }
    }

    public void InitializeGame()
    {
        // The object pool is set up first, before any system can request pooled views.
        initializeObjectPool();
        
        // StageSystem reads this game_data back with GetData("game_context", "game_data").
        ContextBuilder.Create()
        .BeginContext("game_context")
        .PutData("game_data", GameFactory.Create())
        .EndContext();
        
        if(PlayerUtils.CanUnlockMagicWell())
        {
            PlayerUtils.OnboardMagicWell();
            HeroUnitUtils.OnboardHeroUnits();
        }



        // ContextManager is initialised before the UpdateContext and Update calls that follow.
        BrataRen.DataBinding.Core.ContextManager.Inst.Init();
        PlayerUtils.UpdateContext();
        UiUtils.UpdateContext();
        UiUtils.UpdateGrids();
        UiUtils.UpdateTournament();
        UiUtils.UpdateStarCount();
        UiUtils.UpdateTournamentName();
        
        // SetAllPools must run before the meta pool is used. The gold entity starts at 0.
        Entitas.Pools pools = Entitas.Pools.sharedInstance;
        pools.SetAllPools();

        pools.meta.CreateEntity().AddGold(0);

        GameServices.GetChestService().CheckChestState();

        // The banner position is set and the banner is hidden. destroyGame hides it again on every
        // teardown.
        GameServices.GetAdManager().SetBannerPosition(BrataRen.Framework.Services.Advertising.BannerPosition.BottomCenter);
        GameServices.GetAdManager().HideBanner();
    }

    public void EnableInput()
    {
        if(!inputModule.enabled)
        {
            inputModule.enabled = true;
        }            
    }

    public void StartGame()
    {
        GameData gameData = PlayerUtils.GetGame();
        menuManager.PresentMenu(MenuType.Main);
       
        gameLogo.SetActive(false);

        // At stage level 1, play starts automatically two frames after the main menu is presented.
        // At level 2 it starts only once the PlayEnd tutorial is completed. Any other level stays
        // on the main menu.
        if (gameData.player.stageLevel == 1)
        {
            SceneAttachment.AttachCoroutine(PerformAfter(2,delegate {
                menuManager.PresentMenu(MenuType.InGame);
                Play();
            }));
        }
        else if(gameData.player.stageLevel == 2)
        {   
            foreach (var tutorial in gameData.player.tutorials)
            {
                if (tutorial.id.Equals("PlayEnd") && tutorial.isCompleted)
                {
                    menuManager.PresentMenu(MenuType.InGame);
                    Play();
                }
            }
        }           
    } 

    public void Play(bool isRestart=false)
    {
        isDestroyingTweens = false;
        // A restart creates the run at once, because the background is already down. Otherwise the
        // background slides down over 0.5 s, and the buildings are hidden and the run created when
        // that tween completes.
        if (isRestart)
        {
            game = new GameObject("Game");
            game.AddComponent<GameController>();
        }
        else
        {
            LeanTween.moveLocalY(background, bgDown, 0.5f).setOnComplete(delegate
            {
                BuildingsIsActive(false);
                game = new GameObject("Game");
                game.AddComponent<GameController>();

                gameLogo.SetActive(true);
            });
        }           

        // These UI updates run immediately, before the background tween finishes.
        UiUtils.UpdateGrids();
        UiUtils.UpdatePowerUpsDamage();
        UiUtils.UpdateChestStatus(true);
    }

    private void Update()
    {
        DebugFunctions();

        // The back button is ignored while either the main-menu or the in-game tutorial controller
        // is running or has an active tutorial.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MainMenu.tutorialController != null)
            {
                if (MainMenu.tutorialController.isRunning 
                    || MainMenu.tutorialController.ActiveTutorial != null )
                {
                    return;
                }
            }
            if (GameController.tutorialController != null)
            {
                if (GameController.tutorialController.isRunning
                    || GameController.tutorialController.ActiveTutorial != null)
                {
                    return;
                }
            }
            // If no menu is active, nothing happens.
            menuManager.activeMenu?.OnBackButtonClicked();
        }
    }

    void BuildingsIsActive(bool status)
    {
        StoreBuilding.SetActive(status);
        for (int i = 0; i < Clouds.Length; i++)
        {
            // Clouds fade to alpha 0 when the buildings are shown and to 1 when they are hidden.
            // The fade ignores time scale, so it still runs at a time scale of 0.
            LeanTween.alpha(Clouds[i], status == true ? 0 : 1, 0.25f).setIgnoreTimeScale(true);
        }
    }

    public void GameOver()
    {
        AnalyticsUtils.SendEndEvent("lose");
        destroyGame();

        UiUtils.UpdateContext();

        // Picks the failure menu that also reports a chest gained during the stage.
        if (PlayerUtils.GetGame().world.stage.isChestDropped)
        {
            menuManager.PresentMenu(MenuType.StageFailedChestGained);
        }
        else
        {
            menuManager.PresentMenu(MenuType.StageFailed);
        }
        GameServices.GetAdManager().ShowInterstitial();
    }

    public void StageCompleted()
    {
        // Read before destroyGame, so the menu reflects the stage as it finished. Only the
        // no-chest path shows an interstitial.
        bool chestDroppedInStage = StageUtils.IsChestDropped();

        AnalyticsUtils.SendEndEvent("success");
        destroyGame();
        if (chestDroppedInStage)
        {
            menuManager.PresentMenu(MenuType.StageCompleted);
        }
        else
        {
            menuManager.PresentMenu(MenuType.StagePassed);
            GameServices.GetAdManager().ShowInterstitial();
        }            
    }

    public void Restart()
    {
        AnalyticsUtils.SendEndEvent("restart");
        GameServices.GetAdManager().ShowInterstitial();
        menuManager.Pop();
        // Restart teardown leaves the background down and the mage where it is.
        destroyGame(true);
        // Waits one frame before Play, because Unity removes the destroyed Game object only at the
        // end of the current frame.
        StartCoroutine(StartGameWithDelay(true));
    }

    public void OpenTryAgainPopup()
    {
        AnalyticsUtils.SendEndEvent("lose");

        // Tears the run down directly rather than through destroyGame. The background, logo,
        // banner, mage and isDestroyingTweens are left as they are.
        LeanTween.cancelAll(true);

        GameObject gameViews = GameObject.Find("Game Views");
        Destroy(game);
        Destroy(gameViews,0.2f);
        menuManager.PresentMenu(MenuType.TryAgain);
    }

    public IEnumerator StartGameWithDelay(bool isRestart=false)
    {
        yield return null;
        Play(isRestart);
    }

    public void BackToTheMenu()
    {
        destroyGame();

        // Leaving to the menu fires the same "stage_failed" tutorial trigger as a game over.
        TutorialController.context.AddTrigger("stage_failed");

        GameServices.GetAdManager().ShowInterstitial();

        menuManager.PresentMenu(MenuType.Main);
        GameServices.GetChestService().CheckChestState();
    }


    private void destroyGame(bool isRestart=false)
    {
        // Listeners receive GameEvent.END before anything is torn down.
        EventBridge<GameEvent>.PublishEvent(GameEvent.END);

        // Every direct child of this object is deactivated.
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        if (!isDestroyingTweens)
        {
            isDestroyingTweens = true;
            // The global cancel runs before the background tween below is started, so that tween
            // is not cancelled with the rest.
            LeanTween.cancelAll(true);
        }

        if (!isRestart)
        {
            // The background rises over 0.5 s, and the store building and clouds come back when it
            // completes.
            LeanTween.moveLocalY(background, bgTop, 0.5f).setOnComplete(delegate
            {
                BuildingsIsActive(true);
                
            });

            gameLogo.SetActive(false);
        }

        GameServices.GetAdManager().HideBanner();

        GameObject gameViews = GameObject.Find("Game Views");

        if (!isRestart)
        {
            // The mage is moved back only when leaving the run, not on restart.
            inputController.MoveMageBack();
        }
        Destroy(game);
        Destroy(gameViews,0.2f);
    }

    void initializeObjectPool()
    {
        // Each registration maps a prefab path to a key and a count. The key is what callers such
        // as AddViewSystem pass to GetObject, so it must match the prefab names stored on
        // entities.
        ObjectPool pool = ObjectPool.GetInstance();
        pool.Init(transform);

        pool.RegisterObject("Prefab/Enemies/Enemy_1x1", "Enemy_1x1", 20);
        pool.RegisterObject("Prefab/Enemies/Enemy_2x2", "Enemy_2x2", 1);
        pool.RegisterObject("Prefab/Enemies/GreenOrc", "GreenOrc", 5);
        pool.RegisterObject("Prefab/Enemies/RedOrc", "RedOrc", 5);
        pool.RegisterObject("Prefab/Enemies/PurpleOrc", "PurpleOrc", 5);
        pool.RegisterObject("Prefab/Enemies/BlueOrc", "BlueOrc", 5);
        pool.RegisterObject("Prefab/Enemies/Barbar", "Barbar", 1);
        pool.RegisterObject("Prefab/Enemies/RedDragon", "RedDragon", 2);
        pool.RegisterObject("Prefab/Enemies/BlackDragon", "BlackDragon", 2);
        pool.RegisterObject("Prefab/Enemies/Knight", "Knight", 5);
        pool.RegisterObject("Prefab/Enemies/LawaKnight", "LawaKnight", 5);
        pool.RegisterObject("Prefab/Enemies/GhostKnight", "GhostKnight", 5);
        pool.RegisterObject("Prefab/Enemies/ChestEnemy", "ChestEnemy", 5);

        pool.RegisterObject("Prefab/Unit", "Unit", 20);

        pool.RegisterObject("Heroes/PoisonIvy", "PoisonIvy", 1);
        pool.RegisterObject("Heroes/Hotshot", "Hotshot", 1);
        pool.RegisterObject("Heroes/HotshotUnit", "HotshotUnit", 3);
        pool.RegisterObject("Heroes/Juggernaut", "Juggernaut", 1);
        pool.RegisterObject("Heroes/Stormcaller", "Stormcaller", 5);
        pool.RegisterObject("Heroes/Ninja", "Ninja", 1);
        pool.RegisterObject("Heroes/Kamikaze", "Kamikaze", 1);


        pool.RegisterObject("Prefab/Particles/Fire", "Fire", 3);
        pool.RegisterObject("Prefab/Particles/DestroyEnemyParticle", "destroy_enemy_particle", 5);
        pool.RegisterObject("Prefab/Particles/DestroyUnitParticle", "destroy_unit_particle", 5);
        pool.RegisterObject("Prefab/Particles/SpawnEnemyParticle", "spawn_enemy_particle", 5);
        pool.RegisterObject("Prefab/Particles/EnemyHitWallParticle", "enemy_hit_wall_particle", 2);
        pool.RegisterObject("Prefab/Particles/UnitAttackParticle", "unit_attack_particle", 10,false);
        pool.RegisterObject("Prefab/Particles/Lightning1", "lightning1", 1);
        pool.RegisterObject("Prefab/Particles/Lightning2", "lightning2", 1);
        pool.RegisterObject("Prefab/Particles/Lightning3", "lightning3", 10);
        pool.RegisterObject("Prefab/Particles/Lightning4", "lightning4", 10);
        pool.RegisterObject("Prefab/Particles/Meteor1", "Meteor1", 1);
        pool.RegisterObject("Prefab/Particles/Meteor2", "Meteor2", 1);
        pool.RegisterObject("Prefab/Particles/Meteor3", "Meteor3", 6);
        pool.RegisterObject("Prefab/Particles/Meteor4", "Meteor4", 6);
        
        pool.RegisterObject("Prefab/Particles/HotshotSmoke", "HotshotSmoke", 3);
        pool.RegisterObject("Prefab/Particles/PoisonivySmoke", "PoisonivySmoke", 3);
        pool.RegisterObject("Prefab/Particles/PoisonivyDamage", "PoisonivyDamage", 3);
        pool.RegisterObject("Prefab/Particles/KamikazeSmoke", "KamikazeSmoke", 3);
        pool.RegisterObject("Prefab/Particles/NinjaDamage", "NinjaDamage", 3);
        pool.RegisterObject("Prefab/Particles/JuggernautDestroy", "JuggernautDestroy", 1);

        pool.RegisterObject("Prefab/Particles/BW_Chest_InGame", "BW_Chest_InGame", 1);
        pool.RegisterObject("Prefab/Particles/BW_Key_InGame", "BW_Key_InGame", 1);
        pool.RegisterObject("Prefab/Particles/EnemyChestFX", "EnemyChestFX", 1);

        pool.RegisterObject("Prefab/Particles/coin", "Coin", 5);
        pool.RegisterObject("Prefab/Particles/diamond", "Diamond", 1);
        pool.RegisterObject("Prefab/Particles/star", "Star", 1);

        pool.RegisterObject("Prefab/Orb", "Orb", 1);

        pool.RegisterObject("Prefab/TournamentUserInfo", "TournamentUserInfo", 20);
    }

    /// <summary>
    /// Waits the given number of frames, then runs work. With 0 frames, work runs on the first
    /// step.
    /// </summary>
    IEnumerator PerformAfter(int frames, System.Action work)
    {
        for (int i = 0; i < frames; ++i)
        {
            yield return null;
        }
        work();
    }

    void OnApplicationPause(bool pause)
    {
        // On pause, the chest coroutine is stopped and player data is saved. On resume, the chest
        // state is checked again.
        if(pause)
        {
            GameServices.GetChestService().KillCoroutine();
            PlayerUtils.Save();
        }
        else
        {
            GameServices.GetChestService().CheckChestState();
        }    
    }

    void OnApplicationFocus(bool focus)
    {
        // Focus changes stop and restart the chest check the same way as pause, but without
        // saving.
        if (!focus)
        {
            GameServices.GetChestService().KillCoroutine();
        }
        else
        {
            GameServices.GetChestService().CheckChestState();
        }
    }

    void DebugFunctions()
    {
    }
}
