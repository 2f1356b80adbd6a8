/*
 * Plays rounds in each mode and checks the vehicle, HUD, scoring, energy and audio through the
 * screen text and the live objects. Round picks the mode and stage, starts them and runs one
 * second, so the vehicle has landed. Play sends gameplay-menu clicks. Host commands set the speed,
 * the elapsed time, passing traffic, impacts, pickups and wrecks, and the tests trace the numbers
 * that follow.
 */
using UnityEngine;
using Xunit;

public class PlayTests : HostTest
{
	/// <summary>Starts a stage in a mode (0 free roam, 1 highway, 2 arena) and runs its first second.</summary>
	static string Round(int mode, string stage) => Run("MenuHandlerMainMenu.SelectMode " + mode, "MenuHandlerMainMenu.SelectScene " + stage, "MenuHandlerMainMenu.StartScene", "wait 1");
	static string Play(params string[] clicks) => Run(System.Array.ConvertAll(clicks, c => "MenuHandlerGameplay." + c));
	static PlayerHandler Player => Find<PlayerHandler>();

	[Fact]
	public void RoundStartsWithTheSelectedVehicleOnTheGroundInTheChosenMode()
	{
		string screen = Round(1, "Highway");
		Assert.Equal("Sedan(Clone)", Player.name);
		// After its first second, Sedan rests 0.75 above the origin, compared to three decimals.
		Assert.Equal(0, Vector3.Distance(new Vector3(0, 0.75f, 0), Player.transform.position), 3);
		Assert.Equal(GameplayHandler.GameType.highwayMode, GameplayHandler.Instance._gameType);
		Assert.Contains("- platform02", screen);
		Assert.DoesNotContain("- tiltInfo", screen);

		// Index 2 is Chopper, which the next round spawns.
		PlayerPrefs.SetInt("SelectedVehicleIndex", 2);
		Play("MainMenu");
		screen = Round(0, "City");
		Assert.Equal("Chopper(Clone)", Player.name);
		// The chopper's nitro bar reads 0, where the car's starts full at 1. Only free roam shows
		// tiltInfo.
		Assert.Contains("nosBar: 0\n", screen);
		Assert.Contains("- tiltInfo", screen);
		Assert.DoesNotContain("- platform02", screen);
	}

	[Fact]
	public void HudShowsEnergyNitroPointsAndOverspeedBar()
	{
		string screen = Round(0, "City");
		Assert.Contains("totalEnergyBar: 1\ntotalPointsLabel: 0\nnosBar: 1\n", screen);
		Assert.Contains("overSpeedBarAnimator: BarEnabled", Run("drive 80", "wait 0.1"));
		Assert.DoesNotContain("BarEnabled", Run("drive 0", "wait 0.1"));
	}

	[Fact]
	public void FreeRoamDrainsEnergyBanksOverspeedAndEndsOutOfBattery()
	{
		Round(0, "City");
		// At 80 km/h energy falls 2 a second, so 2.35 s takes 4.7 of 100 and the bar shows 0.95.
		// Overspeed points build in overSpeedBarText and move into the totals once the speed
		// drops.
		string screen = Run("drive 80", "wait 2.35");
		Assert.Contains("totalEnergyBar: 0.95", screen);
		Assert.Contains("overSpeedBarText: 24", screen);
		screen = Run("drive 0", "wait 0.1");
		Assert.Contains("totalPointsLabel: 24", screen);
		Assert.Contains("pointsText: 24", screen);
		// About 95 energy at 2 a second runs out in under 48 s, so the round ends and the HUD
		// goes.
		screen = Run("drive 80", "wait 50");
		Assert.Contains("- gameoverCanvas", screen);
		Assert.DoesNotContain("totalEnergyBar", screen);
	}

	[Fact]
	public void EnergyDrainFollowsSpeedUpToSixty()
	{
		Round(0, "City");
		// Each step measures from the energy the previous step left, to one decimal: 0 km/h drains
		// nothing, 30 km/h drains 1 a second and 120 km/h drains 2.
		foreach (var (kmh, drain) in new[] { (0, 0f), (30, 1f), (120, 2f) })
		{
			float before = Player.totalEnergy;
			Run("drive " + kmh, "wait 1");
			Assert.Equal(drain, before - Player.totalEnergy, 1);
		}
	}

	[Fact]
	public void HighwayScoresANearMissAndEndsOnATrafficCrash()
	{
		Round(1, "Highway");
		Assert.Contains("pointsText: 100", Run("drive 80", "traffic left", "wait 1"));
		Assert.Contains("- gameoverCanvas", Run("crash 12", "wait 0.1"));
	}

	[Fact]
	public void NearMissComboRewardsMoreAndResetsAfterTwoSeconds()
	{
		Round(1, "Highway");
		Run("drive 80", "traffic left", "wait 0.5");
		// Near misses 0.5 s apart raise the award from 100 to 133 and then 200. After 2 quiet
		// seconds it is back to 100.
		Assert.Contains("pointsText: 133", Run("traffic right", "wait 0.5"));
		Assert.Contains("pointsText: 200", Run("traffic left", "wait 0.5"));
		Assert.Contains("pointsText: 100", Run("wait 2", "traffic left", "wait 0.5"));
	}

	[Fact]
	public void NearMissNeedsMoreThanTheOverspeedLimit()
	{
		Round(1, "Highway");
		Run("drive 40", "traffic right", "wait 1");
		// At 40 km/h, passing traffic earns nothing.
		Assert.Equal(0, Player.totalCoins);
	}

	[Fact]
	public void CrashEndsOnlyFromTenMetresASecondInTrafficOnTheHighwayAndBanksOverspeed()
	{
		// Free roam ignores the impact. On the highway 9.9 m/s goes on and 10 ends the round,
		// banking the 10 points from one second at 80 km/h.
		Round(0, "City");
		Run("crash 12");
		Assert.True(GameplayHandler.Instance.gameStarted);
		Play("MainMenu");
		Round(1, "Highway");
		Run("drive 80", "wait 1", "crash 9.9");
		Assert.True(GameplayHandler.Instance.gameStarted);
		Run("crash 10");
		Assert.False(GameplayHandler.Instance.gameStarted);
		Assert.Equal(10, Player.totalCoins);
	}

	[Fact]
	public void PickupsAddCoinsAndEnergyAndEndTheRound()
	{
		Round(0, "City");
		Run("drive 80", "wait 1", "drive 0", "touch Battery", "wait 0.1");
		Assert.Equal(100, Player.totalEnergy);
		string screen = Run("touch TwentyFiveCoins", "touch FiftyCoins", "touch HundredCoins", "touch FiveHundredCoins", "wait 0.1");
		// 25 + 50 + 100 + 500 = 675, plus the 10 overspeed points banked on stopping, gives 685.
		// pointsText shows the latest pickup.
		Assert.Contains("totalPointsLabel: 685", screen);
		Assert.Contains("pointsText: 500", screen);
		// MagicBox adds 5000 for 5685 and ends the round.
		Assert.Contains("pointsText: 5000", Run("touch MagicBox"));
		Assert.False(GameplayHandler.Instance.gameStarted);
		Assert.Equal(5685, Player.totalCoins);
	}

	[Fact]
	public void GameOverShowsItsScreenInsteadOfTheHud()
	{
		Round(0, "City");
		string screen = Run("touch DeadZone", "wait 0.1");
		Assert.Contains("- gameoverCanvas", screen);
		Assert.DoesNotContain("- gameplayCanvas", screen);
	}

	[Fact]
	public void PauseStopsTimeAudioAndHudUntilResumed()
	{
		Round(0, "City");
		string screen = Play("OptionsMenu");
		Assert.Contains("- optionsMenu", screen);
		// Pausing stops time and audio, and the HUD stops refreshing, so coins set while paused
		// show only after resuming, which sets time scale 1.2.
		Assert.Contains("time scale 0, volume 1 paused", screen);
		Player.totalCoins = 7;
		Assert.Contains("totalPointsLabel: 0", Run("wait 1"));
		screen = Play("OptionsMenu");
		Assert.Contains("time scale 1.2, volume 1,", screen);
		Assert.DoesNotContain("- optionsMenu", screen);
		Assert.Contains("totalPointsLabel: 7", Run("wait 0.1"));
	}

	[Fact]
	public void SoundInPlayIsMutedAndKept()
	{
		Round(0, "City");
		Assert.Contains("soundSprite: soundsOFFSprite", Play("EnableSound"));
		// The screens are joined so the sprite must read off both before and after the reload.
		Assert.Contains("soundSprite: soundsOFFSprite", Play("RestartScene") + Run("wait 0.1"));
		string screen = Play("EnableSound");
		Assert.Contains("soundSprite: soundsONSprite", screen);
		Assert.Contains("volume 1,", screen);
	}

	[Fact]
	public void ResetCarReturnsToTheSpawnPointStill()
	{
		Round(0, "City");
		Run("drive 80", "wait 1");
		Play("ResetCar");
		// Reset puts the vehicle at (0, 2, 0) with zero velocity.
		Assert.Equal(0, Vector3.Distance(new Vector3(0, 2, 0), Player.transform.position), 3);
		Assert.Equal(0, Player.GetComponent<Rigidbody>().velocity.magnitude);
	}

	[Fact]
	public void RestartAndMainMenuBankTheRoundsCoins()
	{
		Round(0, "City");
		Run("touch FiftyCoins");
		// Restart banks 50 and reloads City at time scale 1. MainMenu banks the next 100, so the
		// menu shows 150.
		Play("OptionsMenu", "RestartScene");
		Assert.Contains("[City time scale 1,", Run("wait 0.1"));
		Run("touch HundredCoins");
		Play("MainMenu");
		Assert.Contains("coinsText: 150", Run("wait 0.1"));
	}

	[Fact]
	public void ArenaCountsWreckedEnemiesWithoutScoring()
	{
		Assert.Contains("enemiesLeftLabel: 0/3", Round(2, "Arena"));
		Assert.Contains("enemiesLeftLabel: 1/3", Run("wreck", "wait 0.1"));
		// The arena shows wrecks out of 3, and driving at 90 km/h neither drains energy nor
		// scores.
		Assert.Contains("totalEnergyBar: 1\ntotalPointsLabel: 0\n", Run("drive 90", "wait 1", "drive 0", "wait 0.1"));
	}

	[Fact]
	public void SoundtracksPlayInOrderWrapAndKeepOneInstance()
	{
		var music = Find<Soundtracks>().GetComponent<AudioSource>();
		// Tracks advance in order and wrap from the second back to the first. A copy of the player
		// object is removed, leaving one.
		Assert.Equal("mainMenuClip1", music.clip.name);
		Run("wait 1.1");
		Assert.Equal("mainMenuClip2", music.clip.name);
		Run("wait 1");
		Assert.Equal("mainMenuClip1", music.clip.name);
		Object.Instantiate(music.gameObject, Vector3.zero, Quaternion.identity);
		Assert.Single(Object.FindObjectsOfType<Soundtracks>());
	}

	[Fact]
	public void AmbientWolfHowlsEveryTwentySecondsAndOwlEveryTwentyEight()
	{
		Round(0, "City");
		var ambient = Find<SFXAmbient>();
		// Round's second counts too: at 20.5 s the wolf howls and the owl is silent, by 21.5 s the
		// wolf has stopped, and at 28.5 s the owl plays.
		Run("wait 19.5");
		Assert.True(ambient.wolf.isPlaying);
		Assert.False(ambient.owl.isPlaying);
		Run("wait 1");
		Assert.False(ambient.wolf.isPlaying);
		Run("wait 7");
		Assert.False(ambient.wolf.isPlaying);
		Assert.True(ambient.owl.isPlaying);
	}

	[Fact]
	public void TextAnimationReplaysOnChangeOnly()
	{
		Round(0, "City");
		var animation = Find<Viewport>().pointsText.GetComponent<Animation>();
		// The second change restarts the animation, so it still plays 0.6 s after that change and
		// has ended by 1.2 s.
		Run("touch TwentyFiveCoins", "wait 0.6", "touch FiftyCoins", "wait 0.6");
		Assert.True(animation.isPlaying);
		Run("wait 0.6");
		Assert.False(animation.isPlaying);
	}

	[Fact]
	public void CentreOfMassComesFromItsMarker()
	{
		Round(0, "City");
		// The rigidbody's centre of mass is taken from the marker, at (0, -0.1, 0.2).
		Assert.Equal(0, Vector3.Distance(new Vector3(0, -0.1f, 0.2f), Player.GetComponent<Rigidbody>().centerOfMass), 3);
	}
}
