/*
 * Reveals its options one by one, fadeDelay seconds apart, and fades them out together, optionally
 * sparing the chosen one.
 */
using UnityEngine;

public class OptionGroup : MonoBehaviour {
	public Option[] options;

	public float fadeDelay;

	private int currentOption;
	private float fadeTimer;

	// UNITY STATES
	void Start () {
	
	}

	void Update () {
		if(fadeTimer > 0) {
			fadeTimer -= Time.deltaTime;
			
			if(fadeTimer <= 0) {
				if(currentOption < options.Length) {
					options[currentOption].fadeIn();
					currentOption++;
					
					if(currentOption < options.Length) {
						fadeTimer = fadeDelay;
					}
				}
			}
		}
	}

	public void fadeIn() {
		// The first option shows at once and Update shows the rest; for example, 3 options with a
		// fadeDelay of 0.5 appear at 0, 0.5 and 1.0 seconds.
		options[0].fadeIn();
		currentOption = 1;
		fadeTimer = fadeDelay;
	}

	public void fadeOut() {
		for(int i = 0; i < options.Length; i++) {
			options[i].fadeOut();
		}
	}

	/// <summary>
	/// The selected option is left out because it animates and hides itself.
	/// </summary>
	public void fadeOut(Option selected) {
		for(int i = 0; i < options.Length; i++) {
			if(options[i] != selected) {
				options[i].fadeOut();
			}
		}
	}
}
