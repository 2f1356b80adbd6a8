/*
 * Drives the host through main-menu clicks and checks the screen text it returns. Tests run one at
 * a time because they share the static engine, prefs and audio listener. HostTest's constructor
 * unloads the engine and deletes the prefs before starting, so each test begins on a first-start
 * menu. Restart starts again but keeps the prefs, which is how tests check that a choice persists.
 * Run returns the screen after its last command, and Menu only adds the main-menu handler prefix.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the host as on a first start: new prefs, main menu loaded.</summary>
public abstract class HostTest
{
	protected HostTest()
	{
		Engine.Unload();
		// Cleared before the start so that Game.Start reads no coins, sound setting or owned
		// vehicles left by an earlier test.
		PlayerPrefs.DeleteAll();
		Restart();
	}

	/// <summary>Starts the host again, as a new run would, keeping the prefs.</summary>
	protected static void Restart()
	{
		Engine.Unload();
		// Turning sound off or pausing sets these global listener values, so they are reset before
		// each start.
		AudioListener.volume = 1;
		AudioListener.pause = false;
		Game.Start();
	}

	/// <summary>
	/// ToArray runs every command in order before the last screen is taken; Last throws if no
	/// commands are given.
	/// </summary>
	protected static string Run(params string[] commands) => commands.Select(Game.Run).ToArray().Last();
	protected static string Menu(params string[] clicks) => Run(clicks.Select(c => "MenuHandlerMainMenu." + c).ToArray());
	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}

public class MainMenuTests : HostTest
{
	[Fact]
	public void FirstStartShowsNoCoinsSoundOnAndBuildsPreviews()
	{
		string screen = Game.Screen();
		Assert.Contains("coinsText: 0\n- backgroundMenu\n- entranceMenu\nsoundSprite: soundsONSprite", screen);
		Assert.Contains("volume 1,", screen);
		Assert.Equal(3, Engine.objects.Count(g => g.name.EndsWith("(Clone)")));

		// The flag is read during the start, so it is cleared right after Restart to keep later
		// starts at zero coins.
		TCSProperties.Instance._1MMoneyForTesting = true;
		Restart();
		TCSProperties.Instance._1MMoneyForTesting = false;
		Assert.Contains("coinsText: 100000", Game.Screen());
	}

	[Fact]
	public void OptionsAndGraphicsPanelsMenusAndBackground()
	{
		Assert.Contains("- optionsMenu", Menu("OptionsMenu"));
		string screen = Menu("GraphicsMenu");
		Assert.Contains("- graphicsMenu", screen);
		Assert.DoesNotContain("- optionsMenu", screen);
		// A second GraphicsMenu click closes the panel again.
		Assert.DoesNotContain("- graphicsMenu", Menu("GraphicsMenu"));
		screen = Menu("OptionsMenu", "EnableMenu gameTypeMenu");
		Assert.Contains("- gameTypeMenu", screen);
		Assert.DoesNotContain("- optionsMenu", screen);
		Assert.DoesNotContain("- entranceMenu", screen);
		Assert.DoesNotContain("- backgroundMenu", Menu("DisableBackground"));
		Assert.Contains("- backgroundMenu", Menu("EnableBackground"));
	}

	[Fact]
	public void GraphicsQuality()
	{
		Assert.Contains("quality 0]", Menu("LowGraphics"));
		Assert.Contains("quality 1]", Menu("MedGraphics"));
		Assert.Contains("quality 2]", Menu("HighGraphics"));
	}

	[Fact]
	public void SoundOffIsKeptUntilTurnedOn()
	{
		Assert.Contains("soundSprite: soundsOFFSprite", Menu("EnableSound"));
		// Sound off is kept in the prefs, so after the restart the listener volume is 0.
		Restart();
		Assert.Contains("soundSprite: soundsOFFSprite", Game.Screen());
		Assert.Contains("volume 0,", Game.Screen());
		string screen = Menu("EnableSound");
		Assert.Contains("soundSprite: soundsONSprite", screen);
		Assert.Contains("volume 1,", screen);
	}

	[Fact]
	public void ShowroomBrowsesOneVehicleAtATimeAndWraps()
	{
		string screen = Menu("ShowroomMenu");
		Assert.Contains("- showroom", screen);
		Assert.Single(screen.Split('\n'), line => line.EndsWith("(Clone)"));
		Assert.Contains("- Sedan(Clone)", screen);
		Assert.Contains("- Truck(Clone)", Menu("positiveCarIndex"));
		// The browsing order is Sedan, Truck, Chopper, and it wraps in both directions.
		Assert.Contains("- Sedan(Clone)", Menu("positiveCarIndex", "positiveCarIndex"));
		Assert.Contains("- Chopper(Clone)", Menu("negativeCarIndex"));
		Assert.DoesNotContain("- showroom", Menu("ShowroomMenu"));
	}

	[Fact]
	public void VehicleShowsSelectBuyOrCantSelectForTheMode()
	{
		Assert.Contains("- selectButton", Menu("ShowroomMenu"));
		string screen = Menu("positiveCarIndex");
		Assert.Contains("priceText: 2000", screen);
		Assert.Contains("- buyThisVehicle", screen);
		Assert.DoesNotContain("- selectButton", screen);

		// With vehicles 1 and 2 owned, only the mode decides: Truck is allowed in mode 1 but not
		// mode 2, and Chopper in mode 2 but not mode 1. SpawnCar redraws the buttons after a mode
		// change.
		PlayerPrefs.SetInt("OwnedCarIndex1", 1);
		PlayerPrefs.SetInt("OwnedCarIndex2", 1);
		Assert.Contains("- selectButton", Menu("SelectMode 1", "SpawnCar"));
		Assert.Contains("- cantSelectThisVehicle", Menu("SelectMode 2", "SpawnCar"));
		Assert.Contains("- selectButton", Menu("positiveCarIndex"));
		screen = Menu("SelectMode 1", "SpawnCar");
		Assert.Contains("- cantSelectThisVehicle", screen);
		Assert.DoesNotContain("- selectButton", screen);
	}

	[Fact]
	public void BuyingTakesThePriceOrShowsTheNotEnoughCoinsError()
	{
		// One earn gives 1500 coins, which is 500 short of the 2000 price.
		string screen = Menu("ShowroomMenu", "positiveCarIndex", "EarnVirtualItem true", "BuyVehicle");
		Assert.Contains("errorText: You have to earn 500 tokens too. Or you can buy tokens from here!\n- getCoinsButton", screen);
		// A second earn makes 3000, and buying leaves 3000 - 2000 = 1000, shown one frame later.
		// Ownership then survives the restart.
		Menu("EarnVirtualItem true", "BuyVehicle");
		Assert.Contains("coinsText: 1000", Run("wait 0.1"));
		Restart();
		Assert.Contains("- selectButton", Menu("ShowroomMenu", "positiveCarIndex"));
	}

	[Fact]
	public void SelectedVehicleIsKept()
	{
		Menu("ShowroomMenu", "negativeCarIndex", "SelectCar");
		Restart();
		Assert.Contains("- Chopper(Clone)", Menu("ShowroomMenu"));
	}

	[Fact]
	public void StartSceneLoadsTheChosenStageOnly()
	{
		var log = new StringWriter();
		Console.SetError(log);
		// With no stage chosen, the load fails, the error goes to the captured standard-error
		// writer and the menu stays.
		Assert.Contains("[MainMenu", Menu("StartScene"));
		Assert.Contains("Scene '' can't be loaded", log.ToString());
		Assert.Contains("[Highway", Menu("SelectCar", "SelectMode 1", "SelectScene Highway", "StartScene"));
	}

	[Fact]
	public void EarningAddsFifteenHundredCoinsOnSuccessOnly()
	{
		Assert.Contains("coinsText: 1500", Run("MenuHandlerMainMenu.EarnVirtualItem true", "wait 0.1"));
		// A failed earn adds nothing. The coins persist, so after the restart a second success
		// makes 1500 + 1500 = 3000.
		Assert.Contains("coinsText: 1500", Run("MenuHandlerMainMenu.EarnVirtualItem false", "wait 0.1"));
		Restart();
		Assert.Contains("coinsText: 3000", Run("MenuHandlerMainMenu.EarnVirtualItem true", "wait 0.1"));
	}

	[Fact]
	public void ExitQuits()
	{
		bool quit = false;
		Action quitting = () => quit = true;
		Application.quitting += quitting;
		Menu("Exit");
		// The handler is removed before the assert so it cannot fire during later tests.
		Application.quitting -= quitting;
		Assert.True(quit);
	}
}
