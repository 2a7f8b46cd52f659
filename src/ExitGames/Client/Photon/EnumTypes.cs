// These should never have items removed, only added.

public enum AnimationType
{
	/// <summary>
	/// Idle is 0, the default for an unset field.
	/// </summary>
	Idle,
	Walking,
	Running,
	Attacking,
}

public enum ArmourType {
	ROUGH,
	WOVEN,
	LAYERED,
	LACQUERED,
	TOUGHENED,
	REINFORCED,
	PETRIFIED,
	CRACKED,
	STUDDED,
	MAILED,
	SCALED,
	PLATED,
	FORGED,
    CUSTOM,	
	/// <summary>
	/// COUNT equals the number of members before it (14). Add new members above it so it stays the
	/// total.
	/// </summary>
	COUNT
};

public enum ButtonState
{
	NORMAL,
	OVER,
	ACTIVE,
}

public enum CharacterSlotType
{
	LOCKED,
	EMPTY,
	HAS_CHAR,
	
	/// <summary>
	/// COUNT is 3 and sits after the real states. New states go above it.
	/// </summary>
	COUNT,
};

public enum CharacterState {
	/// <summary>
	/// Values mirror PickupCharacterState one to one. The explicit numbers keep them fixed if lines
	/// move.
	/// </summary>
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
}

public enum ChestType 
{
	GoldOnly,
	XpOnly,
	EquipmentOnly,
    MegaChest,
	/// <summary>
	/// COUNT is 4. New chest types go above it.
	/// </summary>
	COUNT
};

public enum CloudRegionCode
{
    /// <summary>
    /// jp is 3 by position, none is 4 and au is 5. au comes after none here, so the codes do not
    /// follow line order.
    /// </summary>
    eu,
    us,
    asia,
    jp,
    au = 5,
    none = 4
}

[System.Flags]
public enum CloudRegionFlag
{
    /// <summary>
    /// One bit per region, so several regions fit in one value. The flag is 1 shifted by the region
    /// code up to jp (jp 3 gives 8), but au's flag is 16 while its code is 5.
    /// </summary>
    eu = 0x1,       //1
    us = 0x2,       //2
    asia = 0x4,     //4
    jp = 0x8,       //1000
    au = 0x10       //1 0000
}

public enum ConnectionState {
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
};

public enum ConditionProcEvents
{
	ON_ATTACK,
	ON_HIT,
	ON_WAS_HIT,
	ON_KILL,
	ON_WAS_KILLED,
	ON_USED_TALISMAN
};

public enum CustomAuthenticationType : byte {
    Custom = 0,
    Steam = 1,
    Facebook = 2,

    /// <summary>
    /// None is 255, the top of the byte range, kept clear of the small service values.
    /// </summary>
    None = byte.MaxValue
};


public enum DirBits {
	/// <summary>
	/// Each bit equals 1 shifted by the matching DungeonDirection value, for example LEFT 3 gives
	/// 8. ERROR has no bits set and TOTAL is all four.
	/// </summary>
	ERROR	= 0x00,
	UP		= 0x01,
	DOWN	= 0x02,
	RIGHT	= 0x04,
	LEFT	= 0x08,
	TOTAL	= 0xF,
}

public enum DungeonAction
{
	ERROR = -1,
	/// <summary>
	/// FORWARD is 0, TURN_LEFT 1 and TURN_RIGHT 2. ERROR stays below the valid range.
	/// </summary>
	FORWARD = 0,
	TURN_LEFT,
	TURN_RIGHT,
}

public enum DungeonDirection {
	ERROR	= -1,
	UP		= 0,
	DOWN	= 1,
	RIGHT	= 2,
	LEFT	= 3,
	/// <summary>
	/// COUNT is 4, the number of real directions. ERROR is -1 so it stays outside 0 to COUNT.
	/// </summary>
	COUNT
}

public enum DungeonRotation {
	NONE,
	CW,
	INV,
	CCW,
	ERROR = -1, // not set yet, outside 0 to 3
}

public enum DungeonState {
	GENERATING_MAZE,
	PLAYING_CUTSCENE,
	IN_ROOM,
	IN_MAZE,
	IN_DIALOGUE,
	IN_PAUSE_MENU,
	SYSTEMS_PAUSE,
	SYSTEMS_UNPAUSE,
	SHOWING_WIN_SCREEN,
	DESTROYING_DUNGEON,
}

// Only add items to the end of this list, DungeonStructure is saved as an english string
public enum DungeonStructure {
	/// <summary>
	/// Renaming a member changes the saved name, so old saves would no longer match.
	/// </summary>
	STRAIGHT,
	DEAD_END,
	CORNER,
	THREE_WAY,
	FOUR_WAY,
	START,
	FINISH,
	COUNT,
	ERROR = -1 // not set yet, outside 0 to COUNT
}

public enum DyeColours {
	RED,
	BLUE,
	GREEN,
	YELLOW,
	CYAN,
	PINK,
	WHITE,
	BLACK,
	BROWN,
	PURPLE,
	LUMINANCE,
	/// <summary>
	/// COUNT is 11, including LUMINANCE.
	/// </summary>
	COUNT,
	_COUNT = COUNT,
	REPRODUCTION = COUNT + 1 // no dye of its own: outside 0..COUNT
};

public enum EmoteType {
    DANCE1,
    DANCE2,
    BOW,
	WAVE,
	JUMP,
	CLAP,
	LAUGH,
	ROFL,
    CHEER,
    POINT,
    AIR_PUNCH,   
    FACE_PALM,    
}

public enum EquipmentSlot
{
	WEAPON,
	/// <summary>
	/// NULL1 and NULL hold positions 1 and 8, so the slots after them keep their values. COUNT is
	/// 11.
	/// </summary>
	NULL1,
	HANDS,
	FEET,
	CHEST,
	LEGS,
	CAPE,
	ANIMAL,
	NULL,
    RANGED_WEAPON,
    TALISMAN,
	COUNT,
	MELEE_WEAPON = WEAPON,
	Hand_Right = WEAPON,
	Chest = CHEST
}

public enum FormattedSlotString
{
	/// <summary>
	/// Each entry shares its value with the EquipmentSlot at the same position, and both COUNTs are
	/// 11, so change the two lists together.
	/// </summary>
	Weapon,
	Helmet,
	Gloves,
	Boots,
	Shirt,
	Pants,
	Cloak,
	AnimalArmour,
	Null,
    RangedWeapon,
    Talisman,
	COUNT
}

public enum FurnitureType
{
	Chair = 0,
	Bench,
	Sofa,
	Bed,
	Hammock,
	Table,
	Television,
	Bookcase,
	Cabinet,
	Chest,
	Fountain,
	WallMount,
	Plant,
	PetSpecial,
	COUNT
}

public enum GameState {
    PAUSED,
	IN_DUNGEON,
	IN_MENU,
	IN_SCENE_TRANSITION,
}

public enum GestureType
{
	NONE,
	GOGOGO,
	THANKS,
	WATCH_OUT,
	OVER_HERE,
	HELP,
	FOLLOW_ME,
	COME_ON,
	GOOD_JOB,
	KEEP_IT_UP,
	WOW,
	UH_OH,
    SUPER,
	CHAT
}

public enum IAPDefineType
{
	iOS,
	MacAppStore,
	AndroidGoogle,
	AndroidAmazon,
	AndroidNook,
	AndroidIncross,
}

internal enum JoinType
{
    CreateGame,
    JoinGame,
    JoinRandomGame,
    JoinOrCreateOnDemand
}

[System.Flags]
public enum Layout
{
    None = 0,
    Left = 1,
    Right = 2,
    /// <summary>
    /// Center is 3, both side bits set.
    /// </summary>
    Center = Left | Right,
    DoubleLeft = 4,
    DoubleRight = 5
}

public enum LobbyType :byte
{
    /// <summary>
    /// Values are explicit bytes and 1 is unused. Keep them fixed.
    /// </summary>
    Default = 0, SqlLobby = 2
}

public enum MatchmakingMode : byte
{
    FillRoom = 0, SerialMatching = 1, RandomMatching = 2
}

// this is little ordered due to saving levels of difficulty.
public enum NPCTargetingPriority
{
    /// <summary>
    /// Append only. A stored value maps back to its member by position.
    /// </summary>
    RandomTarget,
    Player,
    Pet,
    DistanceClosest,
    DistanceFurthest,
    HealthLowest,
    HealthHighest,
    Default, // no new target after each swing
}

public enum ObjectiveDrivenEventType {
	BASE_EVENT,
	TRANSITION_EVENT
}

public enum ObstacleType
{
	Movable,
	Destructible,
	Standalone
}

public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}


public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All
}

public enum OwnershipOption
{
    Fixed, Takeover, Request
}

public enum PetActiveState
{
	Active,
	Inactive
}

public enum PetState
{
	Loading,
	Idle,
	Following,
	Attacking,
	Fleeing,
	MoveAway
}

public enum PetTargetingPriority
{
    RandomTarget,
    ClosestToPet,
    FurthestFromPet,
    ClosestToOwner,
    FurthestFromOwner,
    AttackingPet,
    AttackingOwner,
    LowestHealth,
    HighestHealth,
    Default, // no new target after each swing
}

public enum PhotonLogLevel
{
	/// <summary>ErrorsOnly shows only warnings, errors and exceptions.</summary>
	ErrorsOnly,
	/// <summary>Informational also shows: connection and high level states.</summary>
	Informational,
	/// <summary>Full logs all operation calls, incoming events and outgoing responses.</summary>
	Full
}

public enum PickupCharacterState {
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
}

public enum Plot
{
	None = 0,
	Start,
	Middle,
	End
}

public enum PopupTextType {
	FLOATUP,
	BOUNCE
}

public enum PowerupType {
	BigCoin, // it is a list necessity
	Magnet,
	Shield
}

public enum PrefabLabObjectType
{
    Root,
    SkinnedMesh,
    NotSpecified,
    Old
}

public enum PrefixSuffixOrder {
	CentrePrefixSuffix, // default
	CentreSuffixPrefix,	// suffix with respect to the centre
	PrefixCentreSuffix,
	PrefixSuffixCentre,	// prefix and suffix with respect to each other
	SuffixCentrePrefix,	// suffix and prefix with respect to each other
	SuffixPrefixCentre,	// prefix with respect to the centre
}

public enum QuestObjectiveType
{
	BaseObjective,
	Collect,
	Interact,
	Defeat,
	COUNT
}

public enum QuickNavSection
{
	NONE,
	START,
	QUESTMASTER,
	ARMOURY,
	SKILLS,
	MERCHANT,
	LAIR,
	QUESTMASTER2,
	COUNT
}

[System.Serializable]
public enum SpellType : int	{
	spl_Orb = 0,
	spl_Lightning,
	/// <summary>
	/// spl_Max is 2, the number of spells before it.
	/// </summary>
	spl_Max,
}

public enum Stats {
	HEALTH,
	MAX_HEALTH,
	DAMAGE,
	ARMOUR,
	ATK_SPEED,
	MOVE_SPEED,
	CRIT_CHANCE,
	RANGED_DAMAGE,
	MELEE_SPEED,
	RANGED_SPEED,
	MELEE_DAMAGE,
	/// <summary>
	/// COUNT is 11. Add new stats above it.
	/// </summary>
	COUNT
};

public enum StatusChangeTypes {
    STUN,
    POISON,
    BURN,
    /// <summary>
    /// COUNT is 3.
    /// </summary>
    COUNT
};

public enum StatusEffectType {
	Buff,
	Debuff,
}

public enum SoundType {
	SFX,
	Music,
	Ambient,
	FootSteps,
	VoiceOvers,
}

public enum TextCase {
	None,
	LowerCase,
	UpperCase,
	CamelCase,
}

public enum TrackSegmentType {
	Road,
	Pit,
	Bridge,
}

public enum UnitControllerState {
	DYING,
	DEAD,
	IDLE,
	COMBAT,
}

public enum UnitType {
	PlayerCharacter,
	PlayerPetLizard,
	Skullen,
	Beetle,
}

/// <summary>Determines the local behavior the PhotonView has on incoming data. Note: Scripts must implement IPunObservable to be considered by the PhotonViews.</summary>
public enum ViewSynchronization
{
    Off,
    ReliableDeltaCompressed,
    Unreliable,
    UnreliableOnChange
}

[System.Serializable]
public enum VoiceOverRace
{
	vor_Knight,
	vor_Viking,
	vor_Samurai,

	/// <summary>
	/// vor_Max is 3, the number of races.
	/// </summary>
	vor_Max,
}

[System.Serializable]
public enum VoiceOverType
{
	vot_Taunt,
	vot_MyUnitDamaged,
	vot_MyUnitKilled,
	vot_PowerUpFire,
	vot_PowerUpIce,
	vot_ShotHit,
	vot_ShotMissed,
	vot_Victory,

	vot_EasterEgg,

	/// <summary>
	/// vot_Max is 9 and counts vot_EasterEgg.
	/// </summary>
	vot_Max,
}

namespace ExitGames.Client.Photon
{
    [System.Flags]
    public enum PropertyTypeFlag : byte
    {
        /// <summary>Not a Type System.Enum.</summary>
        None = 0x00,
        /// <summary>Game Properties. Synonym for Game which may read easier in code.</summary>
        Game = 0x01,                // DO NOT CHANGE!
        /// <summary>Actor/Player Properties.</summary>
        Actor = 0x02,               // DO NOT CHANGE!
        /// <summary>Use in switch statements in your code.</summary>
        GameAndActor = Game | Actor
    }

    public enum ReceiverGroup : byte
    {
        /// <summary>
        /// Others is 0, All 1 and MasterClient 2, held in a byte.
        /// </summary>
        Others,
        All,
        MasterClient
    }
}
