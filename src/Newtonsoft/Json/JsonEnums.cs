/*
 * Declares Json.NET settings enums for constructors, default and null values, missing members,
 * object creation, references, loops, required members and type names, plus an interface that
 * reports a line and position. The enums marked Flags can be combined bitwise.
 */
using System;

namespace Newtonsoft.Json
{
	public enum ConstructorHandling
	{
		Default = 0,
		AllowNonPublicDefaultConstructor = 1
	}

	[Flags]
	public enum DefaultValueHandling
	{
		Include = 0,
		Ignore = 1,
		Populate = 2,
		/// <summary>
		/// Ignore (1) | Populate (2) gives 3, so both bits are set.
		/// </summary>
		IgnoreAndPopulate = Ignore | Populate
	}

	public enum Formatting
	{
		None = 0,
		Indented = 1
	}

	public interface IJsonLineInfo
	{
		bool HasLineInfo();

		int LineNumber { get; }

		int LinePosition { get; }
	}

	public enum MemberSerialization
	{
		OptOut = 0,
		OptIn = 1
	}

	public enum MissingMemberHandling
	{
		Ignore = 0,
		Error = 1
	}

	public enum NullValueHandling
	{
		Include = 0,
		Ignore = 1
	}

	public enum ObjectCreationHandling
	{
		Auto = 0,
		Reuse = 1,
		Replace = 2
	}

	[Flags]
	public enum PreserveReferencesHandling
	{
		None = 0,
		Objects = 1,
		Arrays = 2,
		All = Objects | Arrays
	}

	public enum ReferenceLoopHandling
	{
		Error = 0,
		Ignore = 1,
		Serialize = 2
	}

	public enum Required
	{
		Default = 0,
		AllowNull = 1,
		Always = 2
	}

	[Flags]
	public enum TypeNameHandling
	{
		None = 0,
		Objects = 1,
		Arrays = 2,
		Auto = 4,
		/// <summary>
		/// All is Objects | Arrays, 1 | 2 = 3, so it does not include the Auto bit (4).
		/// </summary>
		All = Objects | Arrays
	}
}
