/*
 * Runs a two-character dialogue scene. It plays an intro of text, audio, a background fade and a
 * blur, then shows option groups whose clicks make the man or the woman speak, and finally fades
 * in an ending screen. Option clicks call showManSpeech or showWomanSpeech, which set an animator
 * flag. Each frame, Update reads each animator's state, starts one random voice clip per Talking
 * state and clears the flag when that clip stops. turnDay and turnNight tween the sky and start a
 * cloud colour blend that Update advances. The static skip flag keeps its value across scene
 * reloads, so later runs bypass the intro.
 */
using UnityEngine;
using Holoville.HOTween;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Static, so it survives Application.LoadLevel. It becomes true when the intro hands off to
	/// the first options, so a reload after an ending goes straight to play.
	/// </summary>
	private static bool skip = false;
	public static GameManager instance { get; private set; }
	public Transform sky;

	public Animator manController;
	public Animator womanController;
	public TextMesh manSpeech;
	public Fade manSpeechFade;
	public AudioSource[] manAudioList;
	/// <summary>
	/// Index into manAudioList of the clip chosen for the current Talking state, or -1 when none is
	/// chosen; Update picks one on entering Talking and resets it on the turning states.
	/// </summary>
	private int currentManAudio = -1;
	public TextMesh womanSpeech;
	public Fade womanSpeechFade;
	public AudioSource[] womanAudioList;
	private int currentWomanAudio = -1;
	public Fade fadeBackground;
	
	public Blur blurBackground;
	public float blurSpeed;
	/// <summary>
	/// Blur strength, set to 10 when the intro background fades and then lowered by blurSpeed per
	/// second; for example, a blurSpeed of 5 clears it in about 2 seconds.
	/// </summary>
	private float blur;
	
	public OptionGroup currentOptions;

	public float cloudLerpSpeed;
	public Color cloudNeutral;
	public Color cloudNight;
	public Color cloudDay;

	private Material cloud01;
	private Material cloud02;
	private Material cloud03;
	private Material cloud04;

	private bool isDayChanging;
	private Color targetColor;
	/// <summary>
	/// Blend factor from cloudNeutral to targetColor; Update stops raising it once it reaches 1,
	/// and Color.Lerp clamps any overshoot.
	/// </summary>
	private float cloudLerp;

	public Fade startText01;
	public Fade startText02;
	public Fade startText03;

	/// <summary>
	/// Only set in the skip path, so that the first Update fades in the current options exactly
	/// once.
	/// </summary>
	private bool isInputEnabled;

	public AudioSource startAudio01;
	public AudioSource startAudio02;
	public AudioSource startAudio03;
	public AudioSource bgm;
	private bool startBGM;

	public Fade mainEnding;
	public Fade alternativeEnding;

	/// <summary>
	/// Compared with nameHash of layer 0's current state, so these full state paths must match the
	/// animator controllers.
	/// </summary>
	private static int turningState = Animator.StringToHash("Base Layer.Turning");
	private static int turningBackState = Animator.StringToHash("Base Layer.TurningBack");
	private static int talkingState = Animator.StringToHash("Base Layer.Talking");

	/// <summary>
	/// Each timer is idle at zero or below and fires its action on the frame it crosses zero.
	/// </summary>
	private float startTimer;
	private float fadeTimer;

	private bool gameOver;

	private float gameoverTimer01;
	private float gameoverTimer02;

	// UNITY STATE METHODS

	void Start () {
		// These are shared material assets, so recolouring them affects every object that uses
		// them.
		cloud01 = (Material)Resources.Load("Cloud01", typeof(Material));
		cloud02 = (Material)Resources.Load("Cloud02", typeof(Material));
		cloud03 = (Material)Resources.Load("Cloud03", typeof(Material));
		cloud04 = (Material)Resources.Load("Cloud04", typeof(Material));

		cloud01.color = cloudNeutral;
		cloud02.color = cloudNeutral;
		cloud03.color = cloudNeutral;
		cloud04.color = cloudNeutral;

		// Option.onClick reaches this object through instance.
		instance = this;

		mainEnding.hide();
		alternativeEnding.hide();
		womanSpeechFade.hide();
		manSpeechFade.hide();
		startText01.hide();
		startText02.hide();

		isInputEnabled = false;

		blur = 0;
		startTimer = 0;

		if(skip == false) {
			// Intro path: the third start text drifts for 15 seconds, and its completion sets
			// fadeTimer, which drives the rest of the intro in Update.
			HOTween.To(startText03.transform, 15f, new TweenParms().Prop("localPosition", new Vector3(15, 10, 0)).OnComplete(onComplete).AutoKill(true));
			startAudio01.Play();
		}
		else {
			fadeBackground.hide();
			blurBackground.enabled = false;
			bgm.Play();
			isInputEnabled = true;
		}
	}

	void Update() {
		if(skip == false) {
			// Intro audio chain: startAudio01 plays first, and startAudio02 restarts whenever
			// nothing is playing. Once startBGM is set and startAudio03 has ended, bgm takes over.
			if(bgm.isPlaying == false) {
				if(startBGM && startAudio03.isPlaying == false) {
					bgm.Play();
				}
				else {
					if(startAudio01.isPlaying == false && startAudio02.isPlaying == false && startAudio03.isPlaying == false) {
						startAudio02.Play();
					}
				}
			}

			if(blur > 0) {
				blur -= blurSpeed * Time.deltaTime;

				if(blur <= 0) {
					blurBackground.enabled = false;
					// The first options appear two seconds after the blur clears.
					startTimer = 2;
				}
				else {
					blurBackground.blurSize = blur;
				}
			}

			if(startTimer > 0) {
				startTimer -= Time.deltaTime;

				if(startTimer <= 0) {
					currentOptions.fadeIn();
					// Set only here, after the whole intro has run, so a reload skips it.
					skip = true;
				}
			}

			if(fadeTimer > 0) {
				fadeTimer -= Time.deltaTime;

				// Fires one second after the text tween ends: the texts fade in, the blur starts
				// at 10, the background fades and startAudio03 replaces startAudio02.
				if(fadeTimer <= 0) {
					startText01.fadeIn();
					startText02.fadeIn();

					blur = 10;
					fadeBackground.fadeOut();

					startAudio02.Stop();
					startAudio03.Play();
					startBGM = true;
				}
			}
		}
		else {
			if(isInputEnabled == true) {
				currentOptions.fadeIn();
				isInputEnabled = false;
			}
		}

		// After an ending, a left click reloads the scene; skip is still true, so the intro is not
		// replayed.
		if(gameOver == true) {
			if(Input.GetMouseButtonDown(0)) {
				Application.LoadLevel("Gameplay");
			}
		}

		AnimatorStateInfo state = manController.GetCurrentAnimatorStateInfo(0);

		if(state.nameHash == turningState) {
			currentManAudio = -1;
		}
		else if(state.nameHash == talkingState) {
			// A clip is chosen only once per Talking state, because the index stays at 0 or above
			// until a turning state or a new speech resets it.
			if(currentManAudio < 0) {
				// A silent line, in either capitalisation, plays no clip.
				if((manSpeech.text.Equals("... (silence)") == false) && (manSpeech.text.Equals("... (Silence)") == false)) {
					// The int overload excludes the upper bound, so the index runs from 0 to
					// Length-1.
					currentManAudio = Random.Range(0, manAudioList.Length);

					if(manAudioList[currentManAudio].isPlaying == false) {
						manAudioList[currentManAudio].Play();
					}
				}
				else {
					manController.SetBool("isTalking", false);
				}
			}
		}
		else if(state.nameHash == turningBackState) {
			currentManAudio = -1;
		}

		// When the chosen clip ends, isTalking is cleared so the animator can leave Talking.
		if(currentManAudio >= 0) {
			if(manAudioList[currentManAudio].isPlaying == false) {
				manController.SetBool("isTalking", false);
			}
		}

		// Same voice handling for the woman, with her own clip index.
		state = womanController.GetCurrentAnimatorStateInfo(0);

		if(state.nameHash == turningState) {
			currentWomanAudio = -1;
		}
		else if(state.nameHash == talkingState) {
			if(currentWomanAudio < 0) {
				if((womanSpeech.text.Equals("... (silence)") == false) && (womanSpeech.text.Equals("... (Silence)") == false)) {
					currentWomanAudio = Random.Range(0, womanAudioList.Length);

					if(womanAudioList[currentWomanAudio].isPlaying == false) {
						womanAudioList[currentWomanAudio].Play();
					}
				}
				else {
					womanController.SetBool("isTalking", false);
				}
			}
		}
		else if(state.nameHash == turningBackState) {
			currentWomanAudio = -1;
		}

		if(currentWomanAudio >= 0) {
			if(womanAudioList[currentWomanAudio].isPlaying == false) {
				womanController.SetBool("isTalking", false);
			}
		}

		if(isDayChanging == true && cloudLerp < 1) {
			cloudLerp += cloudLerpSpeed * Time.deltaTime;
			cloud01.color = Color.Lerp(cloudNeutral, targetColor, cloudLerp);
			cloud02.color = Color.Lerp(cloudNeutral, targetColor, cloudLerp);
			cloud03.color = Color.Lerp(cloudNeutral, targetColor, cloudLerp);
			cloud04.color = Color.Lerp(cloudNeutral, targetColor, cloudLerp);
		}

		// Three seconds after an ending is requested, its screen fades in and clicks start to
		// reload.
		if(gameoverTimer01 > 0) {
			gameoverTimer01 -= Time.deltaTime;

			if(gameoverTimer01 <= 0) {
				mainEnding.fadeIn();
				gameOver = true;
			}
		}

		if(gameoverTimer02 > 0) {
			gameoverTimer02 -= Time.deltaTime;

			if(gameoverTimer02 <= 0) {
				alternativeEnding.fadeIn();
				gameOver = true;
			}
		}
	}

	public void reset() {
		instance = null;
	}

	private void onComplete() {
		fadeTimer = 1f;
	}

	public void showManSpeech(string text) {
		// Only the man's lines fade out the start texts, at a faster speed.
		startText01.fadeSpeed = 2;
		startText02.fadeSpeed = 2;
		startText03.fadeSpeed = 2;

		startText01.fadeOut();
		startText02.fadeOut();
		startText03.fadeOut();

		// Any voice still playing is stopped, so only one speaker is heard. Resetting the index to
		// -1 lets Update pick a fresh clip when Talking is entered again.
		if(currentManAudio >= 0) {
			if(manAudioList[currentManAudio].isPlaying == true) {
				manAudioList[currentManAudio].Stop();
				currentManAudio = -1;
			}
		}
		if(currentWomanAudio >= 0) {
			if(womanAudioList[currentWomanAudio].isPlaying == true) {
				womanAudioList[currentWomanAudio].Stop();
				currentWomanAudio = -1;
			}
		}

		manController.SetBool("isTalking", true);

		manSpeech.text = text;
		manSpeechFade.show();
	}

	public void hideManSpeech() {
		manController.SetBool("isTalking", false);
		manSpeechFade.fadeOut();
	}

	public void showWomanSpeech(string text) {
		// Same stopping of voices as in showManSpeech, without touching the start texts.
		if(currentManAudio >= 0) {
			if(manAudioList[currentManAudio].isPlaying == true) {
				manAudioList[currentManAudio].Stop();
				currentManAudio = -1;
			}
		}
		if(currentWomanAudio >= 0) {
			if(womanAudioList[currentWomanAudio].isPlaying == true) {
				womanAudioList[currentWomanAudio].Stop();
				currentWomanAudio = -1;
			}
		}

		womanController.SetBool("isTalking", true);

		womanSpeech.text = text;
		womanSpeechFade.show();
	}

	public void hideWomanSpeech() {
		womanController.SetBool("isTalking", false);
		womanSpeechFade.fadeOut();
	}

	/// <summary>
	/// Moves the sky to a y of 25 over 8 seconds. The cloud blend restarts from cloudNeutral, not
	/// from the current colour.
	/// </summary>
	public void turnDay() {
		isDayChanging = true;

		targetColor = cloudDay;

		cloudLerp = 0;

		HOTween.To(sky, 8, new TweenParms().Prop("localPosition", new Vector3(15, 25.0f, 1)).AutoKill(true));
	}

	public void turnNight() {
		isDayChanging = true;

		targetColor = cloudNight;

		cloudLerp = 0;

		// Night lowers the sky to a y of 8.7.
		HOTween.To(sky, 8, new TweenParms().Prop("localPosition", new Vector3(15, 8.7f, 1)).AutoKill(true));
	}

	public void showMainEnding() {
		gameoverTimer01 = 3;

		// With int arguments this yields 0 to 99, so values below 50 give day and night an even
		// chance.
		float value = Random.Range(0, 100);

		if(value < 50) {
			turnDay();
		}
		else {
			turnNight();
		}
	}

	public void showAlternativeEnding() {
		gameoverTimer02 = 3;

		float value = Random.Range(0, 100);

		if(value < 50) {
			turnDay();
		}
		else {
			turnNight();
		}
	}
}
