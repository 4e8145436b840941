/*
 * xUnit tests drive the Gameplay scene through the stub engine with Program's run and click, then
 * check timing by reading alphas, positions, playing clips and animator flags. Each test except
 * the fade test rebuilds the scene through load, which sets GameManager's non-public static skip
 * field by reflection. Engine, Time and Resources keep static state, so parallel runs are switched
 * off for the assembly.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Program;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	static float alpha(Component component) {
		return component.GetComponent<Renderer>().material.color.a;
	}

	static GameManager load(bool intro) {
		// skip is set to the opposite of intro, then the level is loaded as Main loads it.
		typeof(GameManager).GetField("skip", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, intro == false);
		Engine.levels["Gameplay"] = Program.buildGameplay;
		Application.LoadLevel("Gameplay");
		// Two frames: the first ends by building the level, and the second is the first in which
		// the new behaviours get Start.
		run(2 * frame);
		return GameManager.instance;
	}

	static OptionGroup chooseFirstLine(GameManager game) {
		// The woman group is read before the click, from the option about to be chosen.
		OptionGroup woman = game.currentOptions.options[0].targetGroup;
		run(1);
		click(game.currentOptions.options[0].gameObject);
		run(1.5f);
		return woman;
	}

	[Fact]
	public void fadeMovesAlphaAtFadeSpeedWhileHideAndShowActAtOnce() {
		// No level is loaded here, so objects left by earlier tests are cleared to keep their
		// Updates out of these frames.
		Engine.objects.Clear();
		GameObject text = new GameObject("Text");
		text.AddComponent<Renderer>();
		Fade fade = text.AddComponent<Fade>();
		fade.fadeSpeed = 2;

		fade.hide();
		Assert.Equal(0, alpha(fade));
		fade.fadeIn();
		run(0.2f);
		// fadeSpeed 2 over 6 frames of 1/30 s gives 0.4. The next 12 frames would pass 1, and
		// MoveTowards stops it at exactly 1.
		Assert.Equal(0.4f, alpha(fade), 0.01f);
		run(0.4f);
		Assert.Equal(1, alpha(fade));

		fade.fadeOut();
		run(0.2f);
		// show cancels the running fade-out at 0.6, so the next 0.2 s leaves alpha at 1.
		fade.show();
		Assert.Equal(1, alpha(fade));
		run(0.2f);
		Assert.Equal(1, alpha(fade));
		fade.fadeOut();
		run(0.6f);
		// 18 frames at 2/30 each cover 1.2, more than the 1 needed to reach 0.
		Assert.Equal(0, alpha(fade));
	}

	[Fact]
	public void introSlidesTheStoryPlaysItsClipsThenRevealsTitlesMusicAndOptions() {
		GameManager game = load(true);
		Assert.True(game.startAudio01.isPlaying);
		// Checks fall at about 14.5, 16.5, 18.5 and 20.5 s after load.
		run(14.5f);
		Assert.InRange(game.startText03.transform.localPosition.x, 1, 14.9f);
		Assert.True(game.startAudio02.isPlaying);
		Assert.Equal(0, alpha(game.startText01));

		run(2);
		Assert.Equal(10, game.startText03.transform.localPosition.y, 0.001f);
		Assert.True(alpha(game.startText01) > 0 && alpha(game.startText02) > 0 && alpha(game.fadeBackground) < 1);
		Assert.True(game.startAudio03.isPlaying && game.blurBackground.enabled);
		Assert.False(game.startAudio02.isPlaying);

		run(2);
		Assert.False(game.blurBackground.enabled);
		Assert.False(game.bgm.isPlaying);
		Assert.Equal(0, alpha(game.currentOptions.options[0]));

		run(2);
		Assert.True(game.bgm.isPlaying);
		Assert.False(game.startAudio02.isPlaying);
		Assert.Equal(0, alpha(game.fadeBackground));
		Assert.True(alpha(game.currentOptions.options[0]) > 0);
	}

	[Fact]
	public void hoverMovesAndGrowsAnOptionUntilTheMouseLeaves() {
		GameManager game = load(false);
		run(1);
		Option option = game.currentOptions.options[0];
		Vector3 place = option.transform.position;

		run(0.3f, option.gameObject);
		// Nine hover frames leave the option 0.05 left and scaled 0.104 from 0.1. Nine frames
		// without the mouse must restore both.
		Assert.Equal(place.x - 0.05f, option.transform.position.x, 0.001f);
		Assert.Equal(0.104f, option.transform.localScale.x, 0.0001f);
		run(0.3f);
		Assert.Equal(place.x, option.transform.position.x, 0.001f);
		Assert.Equal(0.1f, option.transform.localScale.x, 0.0001f);
	}

	[Fact]
	public void aChosenLineFliesToItsBubbleAndTheNextLinesAppearInTurn() {
		GameManager game = load(false);
		run(1);
		Option chosen = game.currentOptions.options[0];
		Option other = game.currentOptions.options[1];
		OptionGroup woman = chosen.targetGroup;
		click(chosen.gameObject);
		run(0.5f);
		// Man lines start at x 8, so a value in this range means the flight has begun but not
		// ended; the click itself used 0.2 s.
		Assert.InRange(chosen.transform.position.x, 3.6f, 7.9f);
		Assert.InRange(alpha(other), 0.01f, 0.9f);
		Assert.Equal(0, alpha(woman.options[0]));

		run(0.5f);
		Assert.Equal(1, alpha(game.manSpeechFade));
		Assert.Equal(chosen.GetComponent<TextMesh>().text, game.manSpeech.text);
		Assert.Equal(0, alpha(chosen));
		Assert.True(alpha(game.startText03) < 1);
		Assert.True(alpha(woman.options[0]) > 0);
		Assert.Equal(0, alpha(woman.options[1]));
		run(0.5f);
		// The second woman line must appear half a second after the first.
		Assert.True(alpha(woman.options[1]) > 0);

		click(woman.options[0].gameObject);
		run(2);
		Assert.Equal(0, alpha(game.manSpeechFade));
		Assert.Equal(1, alpha(game.womanSpeechFade));
		Assert.Equal(woman.options[0].GetComponent<TextMesh>().text, game.womanSpeech.text);
	}

	[Fact]
	public void anOptionTakesNoClickBeforeItAppearsNorDuringItsFlight() {
		GameManager game = load(false);
		run(1);
		Option chosen = game.currentOptions.options[0];
		Vector3 place = chosen.transform.position;
		// The woman line is still at alpha 0 here, so this click must leave her speech hidden.
		click(chosen.targetGroup.options[0].gameObject);
		run(1);
		Assert.Equal(0, alpha(game.womanSpeechFade));

		click(chosen.gameObject);
		run(0.4f);
		// The second click lands mid-flight. The option must still stand at its starting x 1.2 s
		// after the first click.
		click(chosen.gameObject);
		run(0.6f);
		Assert.Equal(place.x, chosen.transform.position.x, 0.001f);
	}

	[Fact]
	public void aVoicePlaysWhileTheSpeakerTalksAndASilentLinePlaysNone() {
		GameManager game = load(false);
		game.showManSpeech("Hello.");
		run(0.2f);
		// Exactly one of the two voice clips may play; after 2.3 s, past both clip lengths,
		// isTalking must be off.
		Assert.Single(game.manAudioList, voice => voice.isPlaying);
		run(2.1f);
		Assert.False(game.manController.GetBool("isTalking"));

		game.showWomanSpeech("Hello.");
		run(0.2f);
		Assert.Single(game.womanAudioList, voice => voice.isPlaying);
		run(2.1f);
		Assert.False(game.womanController.GetBool("isTalking"));

		// Both capitalisations must count as silence, with no clip and no talking flag.
		foreach(string silence in new string[] { "... (Silence)", "... (silence)" }) {
			game.showManSpeech(silence);
			game.showWomanSpeech(silence);
			run(0.3f);
			Assert.DoesNotContain(game.manAudioList.Concat(game.womanAudioList), voice => voice.isPlaying);
			Assert.False(game.manController.GetBool("isTalking") || game.womanController.GetBool("isTalking"));
			run(0.2f);
		}
	}

	[Fact]
	public void aFinalLineShowsItsEndingWhileTheSkyAndCloudsTurn() {
		// Each ending gets a freshly loaded scene.
		foreach(bool isMain in new bool[] { true, false }) {
			GameManager game = load(false);
			click(chooseFirstLine(game).options.Single(option => option.isMain == isMain).gameObject);
			Fade ending = isMain == true ? game.mainEnding : game.alternativeEnding;
			Fade otherEnding = isMain == true ? game.alternativeEnding : game.mainEnding;
			run(3.5f);
			Assert.Equal(0, alpha(ending));
			run(1.5f);
			Assert.True(alpha(ending) > 0);
			Assert.Equal(0, alpha(otherEnding));
			run(4);
			Color cloud = ((Material)Resources.Load("Cloud03", typeof(Material))).color;
			// The test does not fix which ending gives day; it reads that from whether the sky
			// rose above its start y of 16.
			bool day = game.sky.position.y > 16;
			Assert.Equal(day == true ? game.cloudDay : game.cloudNight, cloud);
			Assert.Equal(day == true ? 25 : 8.7f, game.sky.position.y, 0.001f);
		}
	}

	[Fact]
	public void aClickAfterAnEndingRestartsWithoutTheIntro() {
		GameManager game = load(false);
		click(chooseFirstLine(game).options[0].gameObject);
		run(2);
		// A click with nothing under the mouse, 2 s after the ending, must not restart yet.
		Engine.Step(frame, null, true);
		run(0.1f);
		Assert.Same(game, GameManager.instance);

		run(3);
		Engine.Step(frame, null, true);
		run(0.2f);
		GameManager restarted = GameManager.instance;
		Assert.NotSame(game, restarted);
		Assert.Equal(0, alpha(restarted.fadeBackground));
		Assert.False(restarted.blurBackground.enabled);
		Assert.True(restarted.bgm.isPlaying);
		Assert.True(alpha(restarted.currentOptions.options[0]) > 0);
		// The stub's Resources cache outlives the reload, so the neutral colour must be set again
		// by the restarted game.
		Assert.Equal(restarted.cloudNeutral, ((Material)Resources.Load("Cloud01", typeof(Material))).color);
	}
}
