/*
 * Changes the alpha of its object's renderer material, either at once or by stepping it toward 0
 * or 1 at fadeSpeed per second.
 */
using UnityEngine;

public class Fade : MonoBehaviour {
	public float fadeSpeed = 1;

	private bool isFading;
	private float targetAlpha;

	// UNITY STATES
	void Update () {
		if(isFading == true) {
			float alpha = Mathf.MoveTowards(GetComponent<Renderer>().material.color.a, targetAlpha, fadeSpeed * Time.deltaTime);
			setAlpha(alpha);

			// MoveTowards returns the target exactly once it is in reach, so this equality ends
			// the fade.
			if(alpha == targetAlpha) {
				isFading = false;
			}
		}
	}

	public void hide() {
		isFading = false;
		setAlpha(0);
	}

	public void show() {
		isFading = false;
		setAlpha(1);
	}

	public void fadeIn() {
		targetAlpha = 1;
		isFading = true;
	}

	public void fadeOut() {
		targetAlpha = 0;
		isFading = true;
	}

	private void setAlpha(float alpha) {
		Material material = GetComponent<Renderer>().material;
		Color color = material.color;
		color.a = alpha;
		material.color = color;
	}
}
