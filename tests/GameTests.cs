using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	const float frame = 1f / 30;

	static void run(float seconds, GameObject underMouse = null) {
		for(int i = 0; i < Math.Round(seconds / frame); i++) {
			Engine.Step(frame, underMouse);
		}
	}

	static float alpha(Component component) {
		return component.GetComponent<Renderer>().material.color.a;
	}

	[Fact]
	public void fadeMovesAlphaAtFadeSpeedWhileHideAndShowActAtOnce() {
		Engine.objects.Clear();
		GameObject text = new GameObject("Text");
		text.AddComponent<Renderer>();
		Fade fade = text.AddComponent<Fade>();
		fade.fadeSpeed = 2;

		fade.hide();
		Assert.Equal(0, alpha(fade));
		fade.fadeIn();
		run(0.2f);
		Assert.Equal(0.4f, alpha(fade), 0.01f);
		run(0.4f);
		Assert.Equal(1, alpha(fade));

		fade.fadeOut();
		run(0.2f);
		fade.show();
		Assert.Equal(1, alpha(fade));
		run(0.2f);
		Assert.Equal(1, alpha(fade));
		fade.fadeOut();
		run(0.6f);
		Assert.Equal(0, alpha(fade));
	}
}
