using System.Linq;
using BrataRen.ALDATIA;
using Entitas;
using MenuSystem;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchInitializesOnceAndWaitsForTheEntrance()
    {
        Main main = Host.Launch();

        Assert.True(GameServices.Initialize());
        Assert.Equal(1, PlayerUtils.GetGame().player.stageLevel);
        Assert.Equal(3, PlayerUtils.GetGame().player.units.Count);
        Assert.NotNull(ObjectPool.GetInstance().GetObject("Enemy_1x1"));
        Assert.Equal(0, ((BrataRen.ALDATIA.GoldComponent)Pools.sharedInstance.meta.GetEntities(Matcher.AllOf(MetaComponentIds.Gold))[0]
            .GetComponent(MetaComponentIds.Gold)).value);
        Assert.Equal(new[] { "banner_position:BottomCenter", "hide_banner" }, GameServices.GetAdManager().requests);
        var log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        Host.Do("key escape");
        Assert.Empty(log.ToString());
        Host.Do("frames 3");
        Assert.Null(main.menuManager.activeMenu);
        Assert.Null(GameObject.Find("Game"));

        PlayerUtils.GetGame().player.stageLevel = 3;
        Host.Do("click EntranceImage");
        Host.Do("frames 3");
        Assert.Equal(MenuType.Main, main.menuManager.activeMenu.type);
    }

    [Fact]
    public void ReturningPlayerStartsAtOnce()
    {
        Main main = Host.Launch();
        Host.Do("click EntranceImage");
        Host.Do("wait 1");
        Assert.NotNull(GameObject.Find("Game"));
        main.BackToTheMenu();
        Host.Do("frames 1");

        main = Host.Launch(Application.persistentDataPath);

        Assert.Equal(MenuType.Main, main.menuManager.activeMenu.type);
        Assert.Equal(1, GameServices.GetDB().GetInt(Constants.GAME_INDEX_KEY, 0));
    }

    [Fact]
    public void StartPlaysStageOneAfterTwoFrames()
    {
        Main main = Host.Launch();
        main.StartGame();
        Assert.Equal(MenuType.Main, main.menuManager.activeMenu.type);
        Host.Do("frames 1");
        Assert.Equal(MenuType.Main, main.menuManager.activeMenu.type);
        Host.Do("frames 1");
        Assert.Equal(MenuType.InGame, main.menuManager.activeMenu.type);
        Host.Do("wait 0.4");
        Assert.Null(GameObject.Find("Game"));
        Assert.True(main.background.transform.localPosition.y < 0);
        Host.Do("wait 0.2");
        Assert.Equal(-582f, main.background.transform.localPosition.y);
        Assert.NotNull(GameObject.Find("Game"));
    }

    [Fact]
    public void StartAtStageTwoWaitsForPlayEnd()
    {
        Main main = Host.Launch();
        PlayerUtils.GetGame().player.stageLevel = 2;
        main.StartGame();
        Host.Do("frames 3");
        Assert.Equal(MenuType.Main, main.menuManager.activeMenu.type);

        PlayerUtils.GetGame().player.tutorials.First(t => t.id == "PlayEnd").isCompleted = true;
        main.StartGame();
        Assert.Equal(MenuType.InGame, main.menuManager.activeMenu.type);
    }
}
