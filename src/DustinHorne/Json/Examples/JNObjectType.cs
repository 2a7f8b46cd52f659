/*
 * Tells a base-class object apart from a subclass object in these examples.
 */
namespace DustinHorne.Json.Examples
{
	public enum JNObjectType
	{
		BaseClass,
		SubClass
	}
}
