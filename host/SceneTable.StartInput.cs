// The scene table's data for the player's input to reach the game: a slider takes presses and drags (the start's
// press, move and release commands) on its collider and tells its value to the function the code has for it; the
// runner's jump and slide end through their clips' events.
public static partial class SceneTable
{
	// The animal creator's size slider: its value is read by AnimalScale_SelectBySlider, which nothing else calls.
	static SceneObject[] SizeSliderInput()
	{
		return new[]
		{
			O("UI Root/AnimalCreator/SizeSlider", "BoxCollider").S("UISlider.eventReceiver=@UI Root/AnimalCreator",
				"UISlider.functionName=AnimalScale_SelectBySlider"),
		};
	}

	// The runner's doll plays the jump and slide clips, whose events (at their start: the code waits out each clip's
	// length itself) FootstepSound hands to the runner: the jump's end, and the slide's low collider and end.
	static SceneObject[] RunnerDollEvents()
	{
		return new[]
		{
			O("Runner/Hero/PaperDoll", "Animation", "FootstepSound").S("Animation.clips=Runner-Jump,Runner-Slide",
				"Animation.events=Runner-Jump:0:PlayerJumpEnding,Runner-Slide:0:ResizeColliderOnSlide,Runner-Slide:0:PlayerSlideEnding"),
		};
	}
}
