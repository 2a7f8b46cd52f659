// Ordered items are important for serialisation/deserialisation

// Enum for types of interactions in the world

public enum InteractionTypes
{
	NONE,
	CUTSCENE_START,
	LOOTABLE_OBJECT,
	COLLECTABLE_OBJECT,
	SCENE_TRANSITION,
	NPC,
	GENERIC_TRIGGER,
	PASSIVE_TRIGGER,
	/// <summary>
	/// COUNT is 8. New interaction types go just above it, never between existing ones.
	/// </summary>
	COUNT
}
