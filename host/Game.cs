// The start: does the engine's part for the game's scripts. It registers the assets and scenes on
// the engine stand-in, loads the main menu, and runs frames of 1/50 s as typed commands ask,
// printing the screen after each (see README).
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
	public static void Main()
	{
		// Loads the saved prefs before the first scene, so scripts read saved values in Awake and
		// Start; each later Set rewrites this file.
		PlayerPrefs.KeepIn("playerprefs.txt");
		bool quit = false;
		// Application.Quit only raises this event here, so this flag is what ends the loop after
		// the command that quit.
		Application.quitting += () => quit = true;
		Start();
		Console.Write(Screen());
		// The quit flag is checked before reading, so no line is read after a quit; end of input,
		// where ReadLine gives null, also ends the loop.
		for (string line; !quit && (line = Console.ReadLine()) != null;)
		{
			// A failing command only prints its message; a script method called through reflection
			// throws TargetInvocationException, whose inner exception holds the real message.
			try { Console.Write(Run(line)); }
			catch (Exception e) { Console.WriteLine("can't do that: " + (e.InnerException ?? e).Message); }
		}
	}

	/// <summary>Loads the main menu, as at the game's start, and runs its first frame.</summary>
	public static void Start()
	{
		// Registration happens only on the first call; calling it again would add the TrafficCar
		// layer and all four scenes a second time.
		if (Engine.scenes.Count == 0)
			Register();
		Time.time = 0;
		Application.LoadLevel(0);
		Engine.Frame();
	}

	static void Register()
	{
		// Layers already holds Default at index 0, so TrafficCar becomes layer 1, the number Run
		// later gets from NameToLayer.
		LayerMask.layers.Add("TrafficCar");
		// No scene has loaded yet, so the blank objects made here stay out of Engine.objects:
		// scripts can reach them through fields, but Find and FindObjectOfType never see them.
		var properties = ScriptableObject.CreateInstance<TCSProperties>();
		Fill(properties, null);
		properties.trafficCarsLayer = "TrafficCar";
		properties.mainMenuClips = new[] { Clip("mainMenuClip1"), Clip("mainMenuClip2") };
		Resources.assets["TCSProperties"] = properties;

		var vehicles = ScriptableObject.CreateInstance<PlayerVehicles>();
		vehicles.vehicles = new[] {
			new PlayerVehicles.Vehicles { vehicle = Vehicle("Sedan", false), unlocked = true },
			new PlayerVehicles.Vehicles { vehicle = Vehicle("Truck", false), price = 2000, selectableForArena = false },
			new PlayerVehicles.Vehicles { vehicle = Vehicle("Chopper", true), price = 3000, selectableForHighway = false },
		};
		Resources.assets["PlayerVehicles"] = vehicles;

		Engine.scenes.Add(("MainMenu", MainMenu));
		// Each iteration captures its own stage variable, so each lambda builds the stage it was
		// added for.
		foreach (string stage in new[] { "City", "Highway", "Arena" })
			Engine.scenes.Add((stage, () => Stage(stage)));
	}

	/// <summary>
	/// Built outside any scene, to be copied into a stage by Instantiate; Screen hides its wheel
	/// and COM children because their parent has a Rigidbody.
	/// </summary>
	static GameObject Vehicle(string name, bool chopper)
	{
		var vehicle = new GameObject(name);
		vehicle.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
		vehicle.AddComponent<Rigidbody>();
		var wheel = Blank("wheel", vehicle.transform).gameObject.AddComponent<WheelCollider>();
		wheel.radius = 0.35f;
		wheel.suspensionDistance = 0.2f;
		wheel.transform.localPosition = new Vector3(0, -0.3f, 0);
		Transform centreOfMass = Blank("COM", vehicle.transform);
		centreOfMass.localPosition = new Vector3(0, -0.1f, 0.2f);
		vehicle.AddComponent<SetCOM>().COM = centreOfMass;
		vehicle.AddComponent<PlayerHandler>();
		if (chopper)
			vehicle.AddComponent<ChopperController>();
		else
			vehicle.AddComponent<RCC_CarControllerV3>();
		return vehicle;
	}

	static void MainMenu()
	{
		var menu = new GameObject("MenuHandlerMainMenu").AddComponent<MenuHandlerMainMenu>();
		Fill(menu, menu.transform);
		// Once these are under the showroom, hiding it hides them too, because activeInHierarchy
		// follows the parent.
		foreach (GameObject button in new[] { menu.selectButton, menu.cantSelectThisVehicle, menu.buyThisVehicle, menu.priceText.gameObject })
			button.transform.parent = menu.showroom.transform;
		// The scene is still building, so SetActive only clears activeSelf; Load's Toggle then
		// skips these panels, and they start hidden.
		foreach (GameObject panel in new[] { menu.optionsMenu, menu.graphicsMenu, menu.gameTypeMenu, menu.selectVehicleMenu, menu.showroom, menu.freeRideStagesMenu, menu.parkingStagesMenu, menu.getCoinsMenu, menu.loadingMenu })
			panel.SetActive(false);
		menu.soundSprite.sprite = menu.soundsONSprite;

		var error = new GameObject("Error").AddComponent<Error>();
		Fill(error, error.transform);
		// The chained assignment moves both objects under the panel, so hiding errorPanel also
		// hides the text and the get-coins button.
		error.errorText.transform.parent = error.getCoinsButton.transform.parent = error.errorPanel.transform;
		error.errorPanel.SetActive(false);

		var music = new GameObject("Soundtracks");
		music.AddComponent<AudioSource>();
		music.AddComponent<Soundtracks>().clips = TCSProperties.Instance.mainMenuClips;
	}

	static void Stage(string name)
	{
		// A box 1 high centred at y -0.5 puts the ground's top at y 0, reaching 1000 each way from
		// the origin.
		var ground = new GameObject("ground").AddComponent<BoxCollider>();
		ground.center = new Vector3(0, -0.5f, 0);
		ground.size = new Vector3(2000, 1, 2000);
		new GameObject("platform02");

		var gameplay = new GameObject("GameplayHandler").AddComponent<GameplayHandler>();
		Fill(gameplay, null);
		gameplay.spawnPoint.position = new Vector3(0, 2, 0);

		var menu = new GameObject("MenuHandlerGameplay").AddComponent<MenuHandlerGameplay>();
		Fill(menu, menu.transform);
		foreach (Component hud in new Component[] { menu.totalEnergyBar, menu.totalPointsLabel, menu.nosBar, menu.enemiesLeftLabel, menu.overSpeedBarAnimator, menu.overSpeedBarText })
			hud.transform.parent = menu.gameplayCanvas.transform;
		foreach (GameObject panel in new[] { menu.gameoverCanvas, menu.optionsMenu, menu.tiltInfo })
			panel.SetActive(false);

		var viewport = new GameObject("Viewport").AddComponent<Viewport>();
		Fill(viewport, viewport.transform);
		viewport.pointsText.gameObject.AddComponent<Animation>();
		viewport.pointsText.gameObject.AddComponent<TextScaler>();

		var ambient = new GameObject("SFXAmbient").AddComponent<SFXAmbient>();
		Fill(ambient, ambient.transform);
		ambient.wolf.clip = Clip("wolf");
		ambient.owl.clip = Clip("owl");

		// Three AI cars at x 10, 20 and 30 and z 40; y 0.75 is half the box height of 1.5, so each
		// one rests on the ground.
		if (name == "Arena")
			new GameObject("ArenaHandler").AddComponent<ArenaHandler>().aiCars = Enumerable.Range(1, 3)
				.Select(i => Box("aiCar" + i, new Vector3(i * 10, 0.75f, 40), 0)).ToArray();
	}

	/// <summary>Gives each unset public field of a script or asset a blank object named after it.</summary>
	static void Fill(Object target, Transform parent)
	{
		// GetFields returns public fields, static ones too, and only null ones are filled: value
		// types, strings and arrays stay as they are, and so do fields set earlier.
		foreach (FieldInfo field in target.GetType().GetFields().Where(f => f.GetValue(target) == null))
		{
			Type type = field.FieldType;
			object value = type == typeof(AudioClip) ? Clip(field.Name) : type == typeof(Sprite) ? new Sprite { name = field.Name } : null;
			if (type == typeof(GameObject) || type.IsSubclassOf(typeof(Component)))
			{
				Transform blank = Blank(field.Name, parent);
				// The blank already has a Transform, so a Transform field gets that one instead of
				// a second; any other component type is added to the blank.
				value = type == typeof(GameObject) ? blank.gameObject : type == typeof(Transform) ? blank : blank.gameObject.AddComponent(type);
			}
			if (value != null)
				field.SetValue(target, value);
		}
	}

	/// <summary>
	/// The parent setter keeps the world position, so a new blank starts at the world origin
	/// whatever its parent.
	/// </summary>
	static Transform Blank(string name, Transform parent)
	{
		Transform blank = new GameObject(name).transform;
		blank.parent = parent;
		return blank;
	}

	/// <summary>
	/// With a length of 1, an AudioSource counts as playing this clip for 1 s of game time, which
	/// is 50 frames at time scale 1.
	/// </summary>
	static AudioClip Clip(string name) => new AudioClip { name = name, length = 1 };

	static GameObject Box(string name, Vector3 position, int layer)
	{
		var box = new GameObject(name) { layer = layer }.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 1.5f, 4);
		box.transform.position = position;
		return box.gameObject;
	}

	/// <summary>Carries out one typed command and returns the screen after it.</summary>
	public static string Run(string line)
	{
		// Splits into at most two parts, so an argument that contains spaces, such as an object
		// name, stays whole.
		string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return "";
		string argument = words.Length > 1 ? words[1] : null;
		// On the main menu there is no PlayerHandler, so player and car are null, and the car
		// commands fail with the printed message.
		PlayerHandler player = Object.FindObjectOfType<PlayerHandler>();
		Transform car = player ? player.transform : null;
		int trafficCar = LayerMask.NameToLayer("TrafficCar");
		switch (words[0])
		{
			case "wait":
				// Seconds become whole frames, so wait 1.5 runs 75 frames; at time scale 0 the
				// frames still run but game time does not advance.
				for (int frames = (int)Math.Round(float.Parse(argument) * 50); frames > 0; frames--)
					Engine.Frame();
				break;
			case "drive":
				// Converts km/h to m/s: drive 90 gives 25 m/s along forward, which moves the car
				// 0.5 per frame at time scale 1.
				player.GetComponent<Rigidbody>().velocity = car.forward * (float.Parse(argument) / 3.6f);
				break;
			case "touch":
				var pickup = new GameObject(argument) { tag = argument }.AddComponent<BoxCollider>();
				pickup.isTrigger = true;
				pickup.transform.position = car.position;
				player.gameObject.SendMessage("OnTriggerEnter", pickup);
				break;
			case "traffic":
				// Places the box 1.9 to the right, or to the left for "left", and 6 ahead.
				Box("TrafficCar", car.position + car.right * (argument == "left" ? -1.9f : 1.9f) + car.forward * 6, trafficCar);
				break;
			case "crash":
				player.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = car.forward * float.Parse(argument), gameObject = Box("TrafficCar", car.position + car.forward * 3, trafficCar) });
				break;
			case "wreck":
				// Hides the first AI car that is still active, and ArenaHandler counts it on its
				// next Update; outside the arena, or once every car is wrecked, this throws and
				// prints the message.
				ArenaHandler.Instance.aiCars.First(ai => ai.activeSelf).SetActive(false);
				break;
			default:
				Click(words[0], argument);
				break;
		}
		return Screen();
	}

	/// <summary>Clicks the button wired to Class.Method of the scene's object.</summary>
	static void Click(string command, string argument)
	{
		// The class is looked up by full name in the scripts' assembly, and only public methods
		// are found; a word without a dot fails at names[1].
		string[] names = command.Split('.');
		Type type = typeof(PlayerHandler).Assembly.GetType(names[0]);
		MethodInfo method = type.GetMethod(names[1]);
		// A GameObject parameter gets the scene object named by the argument, even a hidden one;
		// other parameter types are converted from the text, so "3" becomes 3 for an int.
		object[] arguments = method.GetParameters().Select(p => p.ParameterType == typeof(GameObject)
			? Engine.objects.First(g => g.name == argument)
			: Convert.ChangeType(argument, p.ParameterType)).ToArray();
		// FindObjectOfType sees only active objects, so a method on a hidden object can't be
		// clicked.
		method.Invoke(Object.FindObjectOfType(type) ?? throw new ArgumentException(names[0] + " is not on screen"), arguments);
	}

	/// <summary>The shown objects, with the value of each Text, Slider, Image and Animator, then the
	/// engine's state. A vehicle's own parts are left out.</summary>
	public static string Screen()
	{
		var screen = new StringBuilder();
		// Lists only active objects, in the order they were made, and skips the children of a
		// Rigidbody object.
		foreach (GameObject shown in Engine.objects.Where(g => g.activeInHierarchy && !(g.transform.parent && g.transform.parent.GetComponent<Rigidbody>())))
		{
			// Shows the first of these that is found: Text, Slider rounded to two decimals, Image
			// sprite name, or the Animator's true bools; an Image with no sprite falls through to
			// the next.
			string value = shown.GetComponent<Text>()?.text ?? shown.GetComponent<Slider>()?.value.ToString("0.##")
				?? shown.GetComponent<Image>()?.sprite?.name
				?? (shown.GetComponent<Animator>() is Animator animator ? string.Join(" ", animator.bools.Where(b => b.Value).Select(b => b.Key)) : null);
			screen.AppendLine(value == null ? "- " + shown.name : shown.name + ": " + value);
		}
		return screen.AppendLine($"[{Application.loadedLevelName} time scale {Time.timeScale}, volume {AudioListener.volume}{(AudioListener.pause ? " paused" : "")}, quality {QualitySettings.GetQualityLevel()}]").ToString();
	}
}
