/*
 * Tests the police siren light patterns and sound, and an axle and beam that aim at their targets.
 * The siren helper builds a bare car with a Rigidbody and a Motorcycle_Controller, plus a child
 * siren of dark lens flares. lit turns the lights into a string of 1 for bright and 0 for dark.
 * Most tests add only a GameManager rather than the whole scene; the axle test builds the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SirenAxleTests : GameTest
{
	/// <summary>A siren of that many lights, all dark, on a new car.</summary>
	policeSirens siren(int vehicleID, int lights, bool ai = false, bool startEnabled = true)
	{
		GameObject car = new GameObject("car");
		car.AddComponent<Rigidbody>();
		car.AddComponent<Motorcycle_Controller>().isAI = ai;
		GameObject go = new GameObject("siren");
		go.transform.parent = car.transform;
		// Kept inactive until every field is set, so the component's Awake and OnEnable run with
		// the ID, lights and sound already in place.
		go.SetActive(false);
		policeSirens p = go.AddComponent<policeSirens>();
		p.vehicleID = vehicleID;
		p.startEnabled = startEnabled;
		p.sirenAudio = go.AddComponent<AudioSource>();
		for (int i = 0; i < lights; i++)
		{
			LensFlare light = new GameObject("light").AddComponent<LensFlare>();
			light.brightness = 0f;
			p.Sirens.Add(light);
		}
		go.SetActive(true);
		return p;
	}

	static string lit(policeSirens p)
	{
		return string.Concat(p.Sirens.Select(l => l.brightness > 0 ? "1" : "0"));
	}

	[Fact]
	public void SirensStartAsSetFlashAndToggleWithTheirSound()
	{
		new GameObject("game").AddComponent<GameManager>();
		GameManager.playerInGame = true;
		policeSirens p = siren(1, 2);
		// At 0.1 s frames vehicle 1 starts with its lights and sound on, a one-second sound delay,
		// and itself as the instance. All its lights flash together: on two frames later, then off
		// two frames after that.
		frames(1, 0.1f);
		Assert.True(p.moop_enabled && p.Sirens.All(l => l.enabled));
		Assert.True(p.sirenAudio.isPlaying);
		Assert.Equal(1f, p.sirenAudio.delay);
		Assert.Same(p, policeSirens.Instance);
		frames(2, 0.1f);
		Assert.Equal("11", lit(p));
		frames(2, 0.1f);
		Assert.Equal("00", lit(p));

		// Toggling off disables the lights and sound, and the lights stay dark.
		p.ToggleSirens();
		Assert.False(p.moop_enabled || p.Sirens.Any(l => l.enabled) || p.sirenAudio.enabled || p.sirenAudio.isPlaying);
		frames(2, 0.1f);
		Assert.Equal("00", lit(p));
		// The static enable call turns everything back on; with no audio source, a toggle still
		// turns the lights off.
		policeSirens.enableIfNotEnabledLol();
		Assert.True(p.moop_enabled && p.Sirens.All(l => l.enabled) && p.sirenAudio.enabled && p.sirenAudio.isPlaying);
		p.sirenAudio = null;
		p.ToggleSirens();
		Assert.False(p.moop_enabled || p.Sirens.Any(l => l.enabled));
	}

	[Fact]
	public void SirensOutOfTheGameStayQuietAndWithoutGameManagerDisableThemselves()
	{
		new GameObject("game").AddComponent<GameManager>();
		// Out of the game with startEnabled false, sound and lights stay off.
		policeSirens p = siren(1, 2, false, false);
		frames(1);
		Assert.False(p.sirenAudio.isPlaying || p.sirenAudio.enabled);
		Assert.False(p.Sirens[0].enabled);

		// After a restart with no GameManager, the siren disables its own component.
		Engine.Restart();
		p = siren(1, 2);
		frames(1);
		Assert.False(p.enabled);
	}

	[Fact]
	public void StaggeredLightsFlashInTurnAndRestartWithTheLast()
	{
		new GameObject("game").AddComponent<GameManager>();
		policeSirens p = siren(5, 6);
		string[] pattern = new string[4];
		for (int f = 0; f < 4; f++)
		{
			frames(1, 0.1f);
			pattern[f] = lit(p);
		}
		// Vehicle 5's six lights come on in turn over four 0.1 s frames, then go dark again
		// starting from the first.
		Assert.Equal(new[] { "110000", "111110", "111111", "001111" }, pattern);
	}

	[Fact]
	public void UnknownVehicleFlipsEveryLightEachFrame()
	{
		new GameObject("game").AddComponent<GameManager>();
		// Vehicle ID 9 flips every light on each frame.
		policeSirens p = siren(9, 3);
		frames(1, 0.1f);
		Assert.Equal("111", lit(p));
		frames(1, 0.1f);
		Assert.Equal("000", lit(p));
	}

	[Fact]
	public void InstanceGoesToThePlayersCarOnly()
	{
		new GameObject("game").AddComponent<GameManager>();
		policeSirens player = siren(1, 1);
		frames(1);
		// An AI car's siren built later doesn't take the instance.
		siren(1, 1, true);
		frames(1);
		Assert.Same(player, policeSirens.Instance);
	}

	[Fact]
	public void AxleFollowsAndLooksAtItsTargetsAndABeamOnlyPitches()
	{
		build();
		// With the car yawed 30 degrees, the axle sits on the first wheel and faces its target.
		s.car.transform.eulerAngles = new Vector3(0, 30, 0);
		s.beam.transform.localEulerAngles = new Vector3(0, 20, 10);
		s.axleTarget.localPosition = new Vector3(0, 3, 3);
		frames(1);
		Assert.True(s.axle.transform.position == s.wheels[0].transform.position);
		Assert.True((s.axle.transform.forward - (s.axleTarget.position - s.axle.transform.position).normalized).magnitude < 0.001f);
		// The beam keeps y 20 and z 10, and only its x changes, to above 300, a negative pitch.
		Vector3 beam = s.beam.transform.localEulerAngles;
		Assert.Equal(20f, beam.y, 3);
		Assert.Equal(10f, beam.z, 3);
		Assert.True(beam.x > 300f);
	}
}
