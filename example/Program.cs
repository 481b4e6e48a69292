// Plays the engine's part: builds the two levels in code, holds the keys read from standard input and prints what is seen.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Main drives the game from standard input, while the tests call Build and Play directly and then
/// read the same engine objects.
/// </summary>
public static class Program
{
	static void Main()
	{
		Build();
		Engine.LoadLevel("TitleScreen");
		string vLine;
		// Each input line holds some keys for a time and then prints one status line; the loop
		// ends at end of input.
		while((vLine = System.Console.ReadLine()) != null)
		{
			string[] vWords = vLine.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
			List<KeyCode> vHeld = new List<KeyCode>();
			float vSeconds = 0f;
			// A line must have exactly two words, and the seconds are parsed in the invariant
			// culture, so "Return 0.5" works in any locale and "Return 0,5" is rejected.
			bool bOk = vWords.Length == 2 && float.TryParse(vWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out vSeconds);
			// A leading "-" means no keys are held, so "- 1" just lets one second of frames pass.
			foreach(string vName in bOk && vWords[0] != "-" ? vWords[0].Split('+') : new string[0])
			{
				// Enum.TryParse also accepts numbers such as "3" and is case-sensitive here, so
				// the letter check rejects numbers and "return" fails. An empty name from
				// "Return+" fails TryParse first, so vName[0] is never read on an empty string.
				bOk &= System.Enum.TryParse(vName, out KeyCode vKey) && char.IsLetter(vName[0]);
				vHeld.Add(vKey);
			}
			if(!bOk)
			{
				System.Console.WriteLine("usage: KEY[+KEY...] SECONDS, or - SECONDS; keys: LeftArrow RightArrow UpArrow DownArrow Return");
				continue;
			}
			Play(vSeconds, vHeld.ToArray());
			System.Console.WriteLine(Status());
		}
	}

	// Holds the keys for that many seconds of frames.
	public static void Play(float Seconds, params KeyCode[] Keys)
	{
		// The held set is replaced, not merged, and it stays in force after the frames until the
		// next call.
		Engine.Held = new HashSet<KeyCode>(Keys);
		// This rounds to the nearest whole frame: 1 s gives 50 - 0.5 = 49.5, so 50 frames; 0.02 s
		// gives one frame; 0 or less gives none. The half frame absorbs float error, so 0.1 s
		// gives five frames whether the division lands just above or just below 5.
		for(int i = 0; i < Seconds / Time.deltaTime - 0.5f; i++)
		{
			Engine.Frame();
		}
	}

	/// <summary>
	/// Two decimals with a dot in every locale, so status lines read the same on any machine.
	/// </summary>
	static string F(float Value)
	{
		return Value.ToString("0.00", CultureInfo.InvariantCulture);
	}

	static string P(Transform T)
	{
		return "(" + F(T.position.x) + ", " + F(T.position.y) + ", " + F(T.position.z) + ")";
	}

	static string Status()
	{
		// The title level reports only the prompt's alpha, read from the first TitleScreen
		// script's sprite.
		if(Engine.Level == "TitleScreen")
		{
			return "title: prompt alpha " + F(Object.FindObjectsOfType<TitleScreen>()[0].GetComponent<SpriteRenderer>().color.a);
		}
		MainCharac MC = MainCharac.MC;
		// MC tests false both when it is unset and when a level load destroyed its object, through
		// the stub's bool conversion.
		if(!MC)
		{
			return "MainLevel: not started";
		}
		// Life is the health bar's x scale as a percentage, so a scale of 0.7 prints 70.00.
		string vStatus = "hero " + P(MC.transform) + " lamp " + MC.LampAngle + " life " + F(MC.HealthBar.transform.localScale.x * 100f) + " keys ";
		// One character per icon in KeysObj order: K when shown and - while hidden, so "-K--"
		// means key 1 is taken.
		foreach(GameObject vIcon in MC.KeysObj)
		{
			vStatus += vIcon.activeSelf ? "K" : "-";
		}
		vStatus += (MC.WinMessage.activeSelf ? " WIN" : "") + (MC.DeathMessage.activeSelf ? " DEAD" : "");
		vStatus += " mask " + F(MC.MaskScreen.GetComponent<Renderer>().material.GetFloat("_Cutoff")) + " music " + F(MC.GetComponent<AudioSource>().volume);
		vStatus += " lightning " + F(Shader.GetGlobalFloat("_Lightning"));
		// Enemies are listed in creation order, spider before ghoul, with their animator flags.
		foreach(Enemy vEnemy in Object.FindObjectsOfType<Enemy>())
		{
			vStatus += " | " + vEnemy.gameObject.name + " " + P(vEnemy.transform) + (vEnemy.anim.GetBool("IsAfraid") ? " afraid" : "") + (vEnemy.anim.GetBool("IsAttack") ? " attacking" : "");
		}
		return vStatus;
	}

	// Registers the two levels that the scripts load by name.
	public static void Build()
	{
		// Levels are only registered here; Engine.LoadLevel clears the old objects before it runs
		// a builder.
		Engine.Levels["TitleScreen"] = () =>
		{
			GameObject vPrompt = Make("PressEnter", 0f, 0f, null, 0f);
			vPrompt.AddComponent<SpriteRenderer>();
			vPrompt.AddComponent<TitleScreen>();
		};
		Engine.Levels["MainLevel"] = BuildMainLevel;
	}

	/// <summary>
	/// Objects with Radius 0 get no collider, so they never get trigger messages. The position is
	/// set in world space, and the stub's transforms do not follow a parent that moves later.
	/// </summary>
	static GameObject Make(string Name, float X, float Y, GameObject Parent, float Radius)
	{
		GameObject vObj = new GameObject(Name);
		vObj.transform.position = new Vector3(X, Y, 0f);
		vObj.transform.parent = Parent ? Parent.transform : null;
		if(Radius > 0f)
		{
			vObj.AddComponent<Collider2D>().radius = Radius;
		}
		return vObj;
	}

	/// <summary>
	/// The object starts inactive, so the engine neither starts, updates nor finds its scripts
	/// until SetActive(true).
	/// </summary>
	static GameObject MakeHidden(string Name)
	{
		GameObject vObj = Make(Name, 0f, 0f, null, 0f);
		vObj.SetActive(false);
		return vObj;
	}

	// Each AudioClip field gets a clip named after it.
	static void AddClips(MonoBehaviour Script)
	{
		// GetFields with no flags returns only public fields, so private clip fields stay null.
		foreach(FieldInfo vField in Script.GetType().GetFields())
		{
			if(vField.FieldType == typeof(AudioClip))
			{
				// Each clip is named after its field, so when a script plays it the stub prints
				// the field's name, which the tests search the output for.
				vField.SetValue(Script, new AudioClip { name = vField.Name });
			}
		}
	}

	/// <summary>
	/// The root object gets the collider and the body, while the animator sits on a Hips child.
	/// </summary>
	static void AddEnemy(string Name, float X, float Y, bool bSpider)
	{
		GameObject vObj = Make(Name, X, Y, null, 0.3f);
		vObj.AddComponent<Rigidbody2D>();
		Enemy vEnemy = vObj.AddComponent<Enemy>();
		vEnemy.IsSpider = bSpider;
		GameObject vHips = Make("Hips", X, Y, vObj, 0f);
		vEnemy.anim = vHips.AddComponent<Animator>();
		// While IsAttack is set, the animator sends AttackEvent once a second to the Hips object's
		// components, among them EnemyAnim.
		vEnemy.anim.EventParameter = "IsAttack";
		vEnemy.anim.EventMessage = "AttackEvent";
		vEnemy.anim.EventInterval = 1f;
		vHips.AddComponent<EnemyAnim>();
	}

	static void BuildMainLevel()
	{
		GameObject vHero = Make("Hero", 0f, 0f, null, 0.3f);
		vHero.tag = "Player";
		vHero.AddComponent<Rigidbody2D>();
		vHero.AddComponent<AudioSource>();
		MainCharac MC = vHero.AddComponent<MainCharac>();
		AddClips(MC);
		MC.MainCam = Make("Camera", 0f, 0f, null, 0f).AddComponent<Camera>();
		MC.PlayerStart = Make("PlayerStart", 0f, 0f, null, 0f);
		MC.anim = Make("Hips", 0f, 0f, vHero, 0f).AddComponent<Animator>();
		Make("Lamp", 0f, 0f, vHero, 0f);
		MC.HealthBar = Make("HealthBar", 0f, 0f, null, 0f);
		MC.MaskScreen = Make("MaskScreen", 0f, 0f, null, 0f);
		MC.MaskScreen.AddComponent<Renderer>();
		MC.WinMessage = MakeHidden("WinMessage");
		MC.DeathMessage = MakeHidden("DeathMessage");
		MC.KeysObj = new GameObject[4];
		// The keys lie 3 units from the hero's start on each axis: key 0 right, 1 up, 2 left and 3
		// down. With both radii at 0.3, a key is touched once the centres are less than 0.6 apart.
		float[] vKeysX = { 3f, 0f, -3f, 0f }, vKeysY = { 0f, 3f, 0f, -3f };
		for(int i = 0; i < 4; i++)
		{
			// Icon i starts hidden and belongs to key i through Index.
			MC.KeysObj[i] = MakeHidden("KeyIcon" + i);
			Key vKey = Make("Key" + i, vKeysX[i], vKeysY[i], null, 0.3f).AddComponent<Key>();
			vKey.Index = i;
			vKey.AssLight = Make("KeyLight" + i, vKeysX[i], vKeysY[i], null, 0f);
		}
		// The spider is created first, so FindObjectsOfType<Enemy> returns it first, and the tests
		// index Enemies by that order.
		AddEnemy("Spider", 8f, 5f, true);
		AddEnemy("Ghoul", -5f, -5f, false);
		// The safe zone is a circle of radius 1.5 centred at (4, 2.5).
		Make("SafeZone", 4f, 2.5f, null, 1.5f).tag = "SafeZone";
		AddClips(Make("Storm", 0f, 0f, null, 0f).AddComponent<LightingManager>());
		Make("Tree", 4f, 4f, null, 0f).AddComponent<PlaneRotate>();
		Make("Grave", -2f, 5f, null, 0f).AddComponent<KeepAlign>();
	}
}
