// One test a job: each builds its level through the example, holds keys and runs the engine's frames.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, but Engine, Console and the level table are static, so
/// every constructor re-registers the levels and sends output to a fresh writer.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Collects the console output: loading lines and the clip names that the stub prints.
	/// </summary>
	StringWriter Out = new StringWriter();
	/// <summary>
	/// Filled by Level, with the spider at index 0 and the ghoul at index 1, in creation order.
	/// </summary>
	Enemy[] Enemies;

	public GameTests()
	{
		System.Console.SetOut(Out);
		Program.Build();
	}

	// MainLevel after its first frame, the spider and the ghoul moved to x on the hero's row.
	MainCharac Level(float SpiderX, float GhoulX)
	{
		// The enemies are moved before the first frame, and that one frame runs each script's
		// Start before the test goes on.
		Engine.LoadLevel("MainLevel");
		Enemies = Object.FindObjectsOfType<Enemy>();
		Enemies[0].transform.position = new Vector3(SpiderX, 0f, 0f);
		Enemies[1].transform.position = new Vector3(GhoulX, 0f, 0f);
		Program.Play(0.02f);
		return MainCharac.MC;
	}

	static float Cutoff(MainCharac MC)
	{
		return MC.MaskScreen.GetComponent<Renderer>().material.GetFloat("_Cutoff");
	}

	[Fact]
	public void TitlePromptBlinksAndOnlyReturnStarts()
	{
		Engine.LoadLevel("TitleScreen");
		SpriteRenderer vPrompt = Object.FindObjectsOfType<SpriteRenderer>()[0];
		float vMin = 1f, vMax = 0f;
		// Fifty frames, one second, of every arrow key: the alpha must dip to about 0.41 and rise
		// near 1 while the level stays on the title.
		for(int i = 0; i < 50; i++)
		{
			Program.Play(0.02f, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow);
			vMin = System.Math.Min(vMin, vPrompt.color.a);
			vMax = System.Math.Max(vMax, vPrompt.color.a);
		}
		Assert.InRange(vMin, 0.4f, 0.42f);
		Assert.InRange(vMax, 0.98f, 1f);
		Assert.Equal("TitleScreen", Engine.Level);
		// A single frame of Return is enough, because the requested load runs at the end of that
		// same frame.
		Program.Play(0.02f, KeyCode.Return);
		Assert.Equal("MainLevel", Engine.Level);
	}

	[Fact]
	public void ArrowsWalkAndAimTheLamp()
	{
		MainCharac MC = Level(50f, -50f);
		Transform vHero = MC.transform, vHips = vHero.Find("Hips"), vLamp = vHero.Find("Lamp");
		// One second to the right ends at x = 3, three units a second, with the camera following
		// in x and the Hips facing right by a positive z scale.
		Program.Play(1f, KeyCode.RightArrow);
		Assert.Equal(3f, vHero.position.x, 0.01f);
		Assert.Equal(vHero.position.x, MC.MainCam.transform.position.x, 0.1f);
		Assert.True(vHips.localScale.z > 0f);
		Program.Play(1f, KeyCode.RightArrow, KeyCode.UpArrow);
		// Right plus up for a second covers 3 units, not 3 × √2, so diagonal moves are no faster,
		// and the lamp aims up-right at -45 degrees.
		Assert.Equal(3f, (vHero.position - new Vector3(3f, 0f, vHero.position.z)).magnitude, 0.01f);
		Assert.Equal(-45f, MC.LampAngle);
		Program.Play(0.5f, KeyCode.LeftArrow, KeyCode.DownArrow);
		Assert.Equal(135f, MC.LampAngle);
		// A rotation y near ±1 means the Hips have turned half a turn about y.
		Assert.Equal(1f, System.Math.Abs(vHips.localRotation.y), 0.01f);
		Assert.True(vHips.localScale.z < 0f);
		Vector3 vBefore = vHero.position;
		// Opposite arrows cancel out: the hero does not move and the lamp keeps its angle.
		Program.Play(1f, KeyCode.LeftArrow, KeyCode.RightArrow);
		Assert.Equal(0f, Vector3.Distance(vBefore, vHero.position), 0.001f);
		Assert.Equal(135f, MC.LampAngle);
		Quaternion vAim = Quaternion.Euler(new Vector3(-30f, 0f, 0f)) * Quaternion.Euler(new Vector3(0f, 135f, 0f));
		Assert.Equal(vAim.y, vLamp.localRotation.y, 0.01f);
		Assert.Equal(vAim.w, vLamp.localRotation.w, 0.01f);
		// Depth follows height: z = (y - 2.7) × 1.7320508, the same rule the grave is checked
		// against.
		Assert.Equal((vHero.position.y - 2.7f) * 1.7320508f, vHero.position.z, 0.001f);
	}

	[Fact]
	public void ScreenFadesInWithTheMusic()
	{
		MainCharac MC = Level(50f, -50f);
		Program.Play(1f);
		// After 51 frames the mask cutoff is near 0.5 and the volume follows 0.7 × cutoff; by
		// frame 106 the cutoff is 1 and the mask is hidden.
		Assert.InRange(Cutoff(MC), 0.45f, 0.55f);
		Assert.True(MC.MaskScreen.activeSelf);
		Assert.Equal(0.7f * Cutoff(MC), MC.GetComponent<AudioSource>().volume, 0.001f);
		Program.Play(1.1f);
		Assert.Equal(1f, Cutoff(MC));
		Assert.False(MC.MaskScreen.activeSelf);
	}

	[Fact]
	public void WalkingIntoAKeyTakesIt()
	{
		MainCharac MC = Level(50f, -50f);
		// Index 1 is Key1, at (0, 3) straight above the hero.
		Key vKey = Object.FindObjectsOfType<Key>()[1];
		GameObject vLight = vKey.AssLight;
		Program.Play(0.5f);
		Assert.InRange(vKey.transform.position.y - 3f, 0.05f, 0.1f);
		Program.Play(1f, KeyCode.UpArrow);
		// A second of walking up, 3 units, brings the hero within 0.6 of the key, so the key and
		// its light are destroyed and only icon 1 shows.
		Assert.False(vKey);
		Assert.False(vLight);
		Assert.Equal(new[] { false, true, false, false }, System.Array.ConvertAll(MC.KeysObj, O => O.activeSelf));
		Assert.Contains("Key2", Out.ToString());
	}

	[Fact]
	public void AllFourKeysWinAndReturnToTheTitle()
	{
		MainCharac MC = Level(50f, -50f);
		// Two seconds let the fade-in finish before GotKey is called directly.
		Program.Play(2f);
		for(int i = 0; i < 3; i++)
		{
			MC.GotKey(i);
		}
		Program.Play(0.1f);
		Assert.False(MC.WinMessage.activeSelf);
		MC.GotKey(3);
		Program.Play(0.5f);
		Assert.True(MC.WinMessage.activeSelf);
		Assert.InRange(Cutoff(MC), 0.45f, 0.6f);
		Program.Play(2.4f);
		Assert.Equal("MainLevel", Engine.Level);
		// So the level changes back between 2.9 and 3.1 s after the fourth key.
		Program.Play(0.2f);
		Assert.Equal("TitleScreen", Engine.Level);
	}

	[Fact]
	public void EnemiesHuntTheHeroButFleeTheSafeZone()
	{
		Level(-6f, -3f);
		// The safe zone is moved onto the spider at x = -6, with the ghoul at -3 and the hero at
		// 0.
		System.Array.Find(Object.FindObjectsOfType<Collider2D>(), C => C.gameObject.tag == "SafeZone").transform.position = new Vector3(-6f, 0f, 0f);
		Program.Play(1.9f);
		// Neither enemy moves during the first 1.9 s.
		Assert.Equal(-6f, Enemies[0].transform.position.x);
		Assert.Equal(-3f, Enemies[1].transform.position.x);
		Program.Play(0.5f);
		// By 2.4 s the spider has moved about a unit away from the hero and the ghoul 0.2 to 0.3
		// toward it, and the Hips z scale shows which way each faces.
		Assert.InRange(Enemies[0].transform.position.x, -7.2f, -6.8f);
		Assert.InRange(Enemies[1].transform.position.x, -2.8f, -2.7f);
		Assert.True(Enemies[0].transform.Find("Hips").localScale.z < 0f);
		Assert.True(Enemies[1].transform.Find("Hips").localScale.z > 0f);
	}

	[Fact]
	public void LampLightScaresAnEnemy()
	{
		Level(2f, 50f);
		Animator vAnim = Enemies[0].anim;
		// The spider, 2 units right of the hero, stays put and afraid for 4 s while no key is
		// pressed.
		Program.Play(4f);
		Assert.Equal(2f, Enemies[0].transform.position.x);
		Assert.True(vAnim.GetBool("IsAfraid"));
		// One frame of UpArrow turns the lamp away; the fear still holds after 1.9 s, is gone by
		// 2.4 s, and by then the spider has moved toward the hero.
		Program.Play(0.02f, KeyCode.UpArrow);
		Program.Play(1.9f);
		Assert.True(vAnim.GetBool("IsAfraid"));
		Program.Play(0.5f);
		Assert.False(vAnim.GetBool("IsAfraid"));
		Assert.True(Enemies[0].transform.position.x < 1.8f);
	}

	[Fact]
	public void EnemiesInReachHitAndMissOnceTheHeroSteppedAway()
	{
		// Enemies 0.8 from the hero do not touch it, since the two radii add up to only 0.6.
		MainCharac MC = Level(0.8f, -0.8f);
		Program.Play(3.1f);
		Assert.True(Enemies[0].anim.GetBool("IsAttack"));
		Assert.InRange(MC.HealthBar.transform.localScale.x, 0.65f, 0.72f);
		Assert.Contains("Hurt", Out.ToString());
		Assert.DoesNotContain("Swing", Out.ToString());
		// After a 1.5-unit walk up, the attacking spider swings and prints "Swing" within the next
		// second.
		Program.Play(0.5f, KeyCode.UpArrow);
		Program.Play(1f);
		Assert.Contains("Swing", Out.ToString());
	}

	[Fact]
	public void DeathTakesNoMoreAndReturnsToTheTitle()
	{
		MainCharac MC = Level(0.8f, 50f);
		Program.Play(7.5f);
		Assert.True(MC.DeathMessage.activeSelf);
		// The output is cleared so that anything printed after death shows up.
		Out.GetStringBuilder().Clear();
		Program.Play(0.6f);
		// A key taken after death prints nothing and shows no icon.
		MC.GotKey(0);
		Assert.Equal("", Out.ToString());
		Assert.False(MC.KeysObj[0].activeSelf);
		Assert.Equal(0f, Cutoff(MC));
		Program.Play(2.5f);
		Assert.Equal("TitleScreen", Engine.Level);
	}

	[Fact]
	public void LightningStrikesAfterEightToEighteenSeconds()
	{
		Level(50f, -50f);
		// Unity attaches a script only when its class is named as its file.
		foreach(MonoBehaviour vScript in Object.FindObjectsOfType<MonoBehaviour>())
		{
			Assert.True(File.Exists("../../../../src/Assets/Scripts/" + vScript.GetType().Name + ".cs"), vScript.GetType().Name);
		}
		int vFrames = 0;
		// Steps one frame at a time until a Lightning clip name appears, for at most 950 frames;
		// if none appears, vFrames ends at 951, which fails the range check.
		while(!Out.ToString().Contains("Lightning") && vFrames++ < 950)
		{
			Assert.Equal(0f, Shader.GetGlobalFloat("_Lightning"));
			Program.Play(0.02f);
		}
		Assert.InRange(vFrames * 0.02f, 8f, 18.1f);
		float vFlash = 0f;
		for(int i = 0; i < 100; i++)
		{
			Program.Play(0.02f);
			vFlash = System.Math.Max(vFlash, Shader.GetGlobalFloat("_Lightning"));
		}
		// Within two seconds of the sound, the global _Lightning value peaks at 0.5 or more.
		Assert.InRange(vFlash, 0.5f, 1f);
		Assert.Equal(50f, Enemies[0].transform.position.x);
	}

	[Fact]
	public void SceneryStaysAlignedAndSways()
	{
		Level(50f, -50f);
		Transform vTree = Object.FindObjectsOfType<PlaneRotate>()[0].transform;
		Transform vGrave = Object.FindObjectsOfType<KeepAlign>()[0].transform;
		vGrave.position = new Vector3(1f, 5f, 0f);
		Program.Play(1.5f);
		// The grave's z follows the same depth rule from its new y.
		Assert.Equal((5f - 2.7f) * 1.7320508f, vGrave.position.z, 0.001f);
		// The tree turns only about y, with the y component between 0.3 and 0.5 at 1.5 s and back
		// near 0 after 6.3 s.
		Assert.InRange(vTree.localRotation.y, 0.3f, 0.5f);
		Assert.Equal(0f, vTree.localRotation.x);
		Program.Play(4.8f);
		Assert.Equal(0f, vTree.localRotation.y, 0.01f);
	}
}
