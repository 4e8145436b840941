/*
 * Wires a Gameplay scene from bare GameObjects and steps it in fixed frames of 1/30 s; the console
 * loop here and the test project share run, click, frame and buildGameplay. A typed number is
 * matched against visibleOptions, the same list print numbers its lines from, so [2] in the output
 * is the second option with alpha above zero, in creation order. Any other input becomes a click
 * on nothing.
 */
using System;
using System.Linq;
using UnityEngine;

// Does the engine's part: builds the Gameplay scene, runs its frames, moves the mouse and clicks as typed, prints the screen.
public static class Program {
	public const float frame = 1f / 30;

	public static void Main() {
		Engine.levels["Gameplay"] = buildGameplay;
		// LoadLevel only records the name. The scene is built at the end of the first Engine.Step
		// that run makes, and its behaviours get Start on the step after that.
		Application.LoadLevel("Gameplay");
		run(25);
		print();

		for(string line = Console.ReadLine(); line != null; line = Console.ReadLine()) {
			Option[] visible = visibleOptions();
			int number;
			GameObject target = null;
			// Input that is not a number, or is out of range, leaves target null, which still
			// sends a click with nothing under the mouse.
			if(int.TryParse(line, out number) == true && number >= 1 && number <= visible.Length) {
				target = visible[number - 1].gameObject;
			}
			click(target);
			run(5);
			print();
		}
	}

	/// <summary>
	/// Assigns every field GameManager is given by hand. The length passed to audio decides how
	/// long each clip reports isPlaying, e.g. 6 s for intro01.
	/// </summary>
	public static void buildGameplay() {
		GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
		game.sky = new GameObject("Sky").transform;
		game.sky.localPosition = new Vector3(15, 16, 1);

		game.manController = animator("Man");
		game.womanController = animator("Woman");
		game.manSpeechFade = text("ManSpeech", "");
		// The Fade and its TextMesh sit on one GameObject, so GetComponent fetches the text that
		// belongs to that fade.
		game.manSpeech = game.manSpeechFade.GetComponent<TextMesh>();
		game.womanSpeechFade = text("WomanSpeech", "");
		game.womanSpeech = game.womanSpeechFade.GetComponent<TextMesh>();
		game.manAudioList = new AudioSource[] { audio("man01", 1.5f), audio("man02", 2) };
		game.womanAudioList = new AudioSource[] { audio("woman01", 1.5f), audio("woman02", 2) };

		GameObject background = new GameObject("Background");
		background.AddComponent<Renderer>();
		game.fadeBackground = background.AddComponent<Fade>();
		game.blurBackground = new GameObject("Blur").AddComponent<Blur>();
		game.blurSpeed = 5;

		game.cloudLerpSpeed = 0.25f;
		game.cloudNeutral = new Color(1, 1, 1, 1);
		game.cloudNight = new Color(0.3f, 0.3f, 0.5f, 1);
		game.cloudDay = new Color(1, 0.8f, 0.6f, 1);

		game.startText01 = text("Title", "Two Voices");
		game.startText02 = text("Subtitle", "click a line to speak it");
		game.startText03 = text("Story", "One evening, on a bench by the sea...");
		game.startAudio01 = audio("intro01", 6);
		game.startAudio02 = audio("intro02", 4);
		game.startAudio03 = audio("intro03", 3);
		game.bgm = audio("music", 120);
		game.mainEnding = text("MainEnding", "They stayed until morning.");
		game.alternativeEnding = text("AlternativeEnding", "She walked home alone.");

		OptionGroup woman = group("WomanOptions", new Vector3(22, 3, 0));
		OptionGroup man = group("ManOptions", new Vector3(8, 3, 0));
		// Man lines point at the woman group and woman lines at null; of the four lines, only the
		// first woman line has isMain true.
		man.options = new Option[] {
			option(man, 0, "Do you remember this place?", Option.ActionType.ManTalking, woman, false),
			option(man, 1, "... (Silence)", Option.ActionType.ManTalking, woman, false)
		};
		woman.options = new Option[] {
			option(woman, 0, "I never forgot it.", Option.ActionType.WomanTalking, null, true),
			option(woman, 1, "It is getting late.", Option.ActionType.WomanTalking, null, false)
		};
		game.currentOptions = man;
	}

	/// <summary>
	/// Idle goes to Turning when isTalking is true, and Talking goes to TurningBack when it is
	/// false. The two null-parameter steps pass after one frame. Each step takes at most one
	/// transition, the first match in list order.
	/// </summary>
	static Animator animator(string name) {
		Animator animator = new GameObject(name).AddComponent<Animator>();
		animator.state = "Idle";
		animator.transitions.Add(("Idle", "Turning", "isTalking", true));
		animator.transitions.Add(("Turning", "Talking", null, false));
		animator.transitions.Add(("Talking", "TurningBack", "isTalking", false));
		animator.transitions.Add(("TurningBack", "Idle", null, false));
		return animator;
	}

	static Fade text(string name, string content) {
		GameObject text = new GameObject(name);
		// Fade and alpha both read this Renderer's material and would throw without it.
		text.AddComponent<Renderer>();
		text.AddComponent<TextMesh>().text = content;
		return text.AddComponent<Fade>();
	}

	static AudioSource audio(string name, float length) {
		AudioSource source = new GameObject(name).AddComponent<AudioSource>();
		source.clip = new AudioClip { name = name, length = length };
		return source;
	}

	static OptionGroup group(string name, Vector3 position) {
		OptionGroup group = new GameObject(name).AddComponent<OptionGroup>();
		group.transform.localPosition = position;
		group.fadeDelay = 0.5f;
		return group;
	}

	/// <summary>
	/// Lines sit one unit lower per index under their group. For example, index 1 of the man group
	/// lands at world (8, 2, 0), because position adds the parent's position.
	/// </summary>
	static Option option(OptionGroup group, int index, string content, Option.ActionType action, OptionGroup targetGroup, bool isMain) {
		Transform transform = text("Option", content).transform;
		transform.parent = group.transform;
		transform.localPosition = new Vector3(0, -index, 0);
		transform.localScale = new Vector3(0.1f, 0.1f, 1);
		Option option = transform.gameObject.AddComponent<Option>();
		option.action = action;
		option.targetGroup = targetGroup;
		option.isMain = isMain;
		return option;
	}

	public static void run(float seconds, GameObject underMouse = null) {
		// Frame count is round(seconds / frame), e.g. 0.2 s gives 6 frames; the mouse stays over
		// underMouse on every one of them.
		for(int i = 0; i < Math.Round(seconds / frame); i++) {
			Engine.Step(frame, underMouse);
		}
	}

	/// <summary>
	/// Hovers for five frames, then presses on a sixth, 0.2 s in all. Only the pressed frame makes
	/// GetMouseButtonDown(0) true.
	/// </summary>
	public static void click(GameObject target) {
		run(5 * frame, target);
		Engine.Step(frame, target, true);
	}

	static float alpha(GameObject o) {
		return o.GetComponent<Renderer>().material.color.a;
	}

	static Option[] visibleOptions() {
		// Order follows Engine.objects, i.e. creation order, so the numbers stay stable as long as
		// no alpha crosses zero.
		return Engine.objects.Select(o => o.GetComponent<Option>()).Where(option => option != null && alpha(option.gameObject) > 0).ToArray();
	}

	static void print() {
		Option[] visible = visibleOptions();
		foreach(GameObject o in Engine.objects.Where(o => o.GetComponent<TextMesh>() != null && alpha(o) > 0)) {
			Option option = o.GetComponent<Option>();
			// Options show their 1-based place in visible; other texts show their object name.
			string label = option == null ? o.name + ":" : "[" + (Array.IndexOf(visible, option) + 1) + "]";
			Console.WriteLine(label + " " + o.GetComponent<TextMesh>().text);
		}
		Console.WriteLine("playing: " + string.Join(", ", Engine.objects.Select(o => o.GetComponent<AudioSource>()).Where(s => s != null && s.isPlaying == true).Select(s => s.clip.name)));
		Vector3 sky = GameManager.instance.sky.position;
		// The stub's Resources.Load hands back one shared Material per path, so this is the same
		// instance every other load of Cloud01 gets.
		Color cloud = ((Material)Resources.Load("Cloud01", typeof(Material))).color;
		Console.WriteLine($"sky: {sky.x} {sky.y} {sky.z}   clouds: {cloud.r:0.00} {cloud.g:0.00} {cloud.b:0.00}");
		Console.WriteLine();
	}
}
