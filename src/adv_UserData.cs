/// <summary>
/// User-side data types of the adventure framework.
/// </summary>
public class adv_UserData
{
	/// <summary>
	/// Holder of a user's bundle items; the item databases name it through a using alias only.
	/// </summary>
	public class BundleItemHolder
	{
	}
}
