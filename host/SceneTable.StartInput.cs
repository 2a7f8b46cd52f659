// The scene table's data for the player's pointer (the start's press, move and release commands): a slider
// takes presses and drags on its collider and tells its value to the function the code has for it.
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
}
