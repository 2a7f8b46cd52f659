/// <summary>
/// Pet teleport messages sent with MultiplayerPhotonManager.OnPetTeleport: RIGHT as the pet leaves
/// (other clients show the departure effect), COUNT once it has arrived (the arrival effect).
/// </summary>
public static class PetRespawnLocations
{
	public const int RIGHT = 1;
	public const int COUNT = 2;
}
