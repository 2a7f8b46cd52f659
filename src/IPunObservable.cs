using UnityEngine;


/// <summary>
///     Defines a method to control what happens when a PhotonView synchronizes. Implement this Interface in scripts that should be observed.
/// </summary>
/// <remarks>
/// OnPhotonSerializeView will both read and write data.
/// To distinguish between reading and writing, use: PhotonStream.isWriting.
/// All reading and writing to the stream must use the same types!
/// </remarks>
public interface IPunObservable
{
    /// <summary>
    /// The reading branch must take values in the same order and types the writing branch put them
    /// in.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
