// These should never be renamed!
public enum EPetSpecies {
    TIGER,		// DO NOT RE-ORDER
    PENGUIN,		// DO NOT RE-ORDER
    FOX,		// DO NOT RE-ORDER
    /// <summary>
    /// NONE sits at 3, inside the range, so a loop from 0 to COUNT also visits it.
    /// </summary>
    NONE,			// DO NOT RE-ORDER
    KOMODO,		// DO NOT RE-ORDER

	// URSINE
    URSINE_KERMODEBEAR,		// DO NOT RE-ORDER
    URSINE_GRIZZLYBEAR,
	URSINE_MOONBEAR,
	URSINE_BLUEBEAR,

	// AVIAN
	AVIAN_HAWK,
    AVIAN_OSPREY,
    AVIAN_RAVEN,
	AVIAN_BRAHMINYKITE,

	// FELINE
	FELINE_LYNX,
	FELINE_PANTHER,
	FELINE_CHEETAH,

	// CANINE
	CANINE_HUSKY,
    CANINE_REDWOLF,
    CANINE_AFRICANPAINTEDWOLF,

	// EQUINE
	EQUINE_FELL,
	EQUINE_ZEBRA,
	EQUINE_MUSTANG,
    EQUINE_SABINO,

	// POLECAT
    POLECAT_MARTEN,
	POLECAT_CIVET,
	POLECAT_RACCOON,
    POLECAT_REDPANDA,

	// LIZARD
    LIZARD_BEARDEDDRAGON,
	LIZARD_FIRESALAMANDER,
	LIZARD_GECKO,

	// PENGUIN
	PENGUIN_ROYALPENGUIN,
    PENGUIN_BLUEPENGUIN,
    PENGUIN_BANDEDPENGUIN,

	/// <summary>
	/// COUNT is 33, counting the five unprefixed species and NONE.
	/// </summary>
	COUNT,
	INVALID = -1,

	/// <summary>
	/// These aliases share values with earlier members. When two names share a value, ToString may
	/// give either name, so compare values rather than names.
	/// </summary>
	FELINE_TIGER = TIGER,
	CANINE_FOX = FOX,
	LIZARD_KOMODODRAGON = KOMODO,
	PENGUIN_EMPERORPENGUIN = PENGUIN,
};
