// define a new interface that enforces all serialisable data structures to have a Serialise and Deserialise
interface ISerialisedData
{
	bool Serialise(UnitySerializer a_US);
	/// <summary>
	/// Deserialise gets the save data version with the serializer, so an implementation can read
	/// data written in older layouts. Both methods report success as a bool.
	/// </summary>
	bool Deserialise(UnitySerializer a_US, int a_SaveDataVersion);
}
