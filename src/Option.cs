/*
 * Makes one clickable dialogue choice. Hovering nudges and enlarges it, and a click snaps it back
 * and then flies it toward the speaker. When the flight ends, it opens its target OptionGroup or
 * asks GameManager for an ending, and hands its text over as speech. Clicks count only between
 * fadeIn and a later fadeOut or hide.
 */
using UnityEngine;
using Holoville.HOTween;

public class Option : MonoBehaviour {
	public enum ActionType {ManTalking=0, WomanTalking=1};

	public ActionType action;
	public OptionGroup targetGroup;
	public bool isMain = false;

	/// <summary>
	/// Rest position, captured at Start and again at each fadeIn; the hover and click tweens offset
	/// from it, and onComplete restores it.
	/// </summary>
	private Vector3 originalPosition;
	private Vector3 originalScale;
	private OptionGroup currentGroup;
	private TextMesh textMesh;
	private Fade fadeController;

	private bool isMouseOver;
	private bool isInputActive;

	// UNITY STATES
	void Start () {
		originalPosition = transform.position;
		originalScale = transform.localScale;
		currentGroup = transform.parent.GetComponent<OptionGroup>();
		textMesh = GetComponent<TextMesh>();
		fadeController = GetComponent<Fade>();

		fadeController.hide();
	}

	void Update () {
	
	}

	void OnMouseOver() {
		// The hover tween starts once per entry: woman options shift right and up, and the others
		// shift left and down.
		if(isMouseOver == false) {
			isMouseOver = true;

			if(action == ActionType.WomanTalking) {
				HOTween.To(transform, 0.2f, new TweenParms().Prop("position", originalPosition + new Vector3(0.1f, 0.05f, 0f)).AutoKill(true));
			}
			else {
				HOTween.To(transform, 0.2f, new TweenParms().Prop("position", originalPosition - new Vector3(0.05f, 0.05f, 0f)).AutoKill(true));
			}

			HOTween.To(transform, 0.2f, new TweenParms().Prop("localScale", originalScale + new Vector3(0.004f, 0.004f, 0)).AutoKill(true));
		}

		if(Input.GetMouseButtonDown(0) == true && isInputActive == true) {
			// Cleared before the 0.1 second snap-back, so a second click cannot run onClick twice.
			isInputActive = false;

			HOTween.To(transform, 0.1f, new TweenParms().Prop("position", originalPosition).AutoKill(true).OnComplete(onClick));
			HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", originalScale).AutoKill(true));
		}
	}

	void OnMouseExit() {
		// Ignored while inactive, so a clicked option's tweens are not overridden.
		if(isMouseOver == true && isInputActive == true) {
			isMouseOver = false;

			HOTween.To(transform, 0.2f, new TweenParms().Prop("position", originalPosition).AutoKill(true));
			HOTween.To(transform, 0.2f, new TweenParms().Prop("localScale", originalScale).AutoKill(true));
		}
	}

	private void onClick() {
		// Siblings fade out; currentOptions is set to targetGroup, which is null for a final
		// choice.
		currentGroup.fadeOut(this);
		GameManager.instance.currentOptions = targetGroup;

		switch(action) {
		case ActionType.ManTalking:
			GameManager.instance.hideWomanSpeech();
			HOTween.To(transform, 0.8f, new TweenParms().Prop("position", new Vector3(3.5f, 7, 0)).OnComplete(onComplete).AutoKill(true));
			HOTween.To(transform, 0.8f, new TweenParms().Prop("localScale", new Vector3(0.17f, 0.17f, 1)).AutoKill(true));
			break;

		case ActionType.WomanTalking:
			GameManager.instance.hideManSpeech();
			HOTween.To(transform, 0.8f, new TweenParms().Prop("position", new Vector3(26.5f, 7, 0)).OnComplete(onComplete).AutoKill(true));
			HOTween.To(transform, 0.8f, new TweenParms().Prop("localScale", new Vector3(0.17f, 0.17f, 1)).AutoKill(true));
			break;
		}
	}

	private void onComplete() {
		// Restoring the transform before hiding matters, because the next fadeIn re-captures the
		// rest position from it.
		transform.position = originalPosition;
		transform.localScale = originalScale;

		// A null targetGroup marks a final choice, and isMain picks which ending is shown.
		if(targetGroup != null) {
			targetGroup.fadeIn();
		}
		else {
			if(isMain == true) {
				GameManager.instance.showMainEnding();
			}
			else {
				GameManager.instance.showAlternativeEnding();
			}
		}

		hide();

		switch(action) {
		case ActionType.ManTalking:
			// The option's own text becomes the spoken line.
			GameManager.instance.showManSpeech(textMesh.text);
			break;
		case ActionType.WomanTalking:
			GameManager.instance.showWomanSpeech(textMesh.text);
			break;
		}
	}

	public void fadeIn() {
		originalPosition = transform.position;
		originalScale = transform.localScale;
		isMouseOver = false;
		isInputActive = true;
		fadeController.fadeIn();

	}

	public void fadeOut() {
		isInputActive = false;
		fadeController.fadeOut();
	}

	public void hide() {
		isInputActive = false;
		fadeController.hide();
	}
}
