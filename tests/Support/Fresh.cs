// Test helper: a new program start for each test that runs the game from its start. The game keeps
// its state in statics (and so does the engine stand-in), which a real start has fresh; so the body
// runs in its own copy of the project's assemblies, where every static is new.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

public static class Fresh
{
	static readonly string Folder = Path.GetDirectoryName(typeof(Fresh).Assembly.Location);
	static readonly HashSet<string> Own = new HashSet<string> { "Game", "Host", "Game.Tests" };

	/// <summary>Runs the body as a new program start would see the world: its own copy of the game,
	/// the stand-ins, the start and this test (the test object's values carried over).</summary>
	public static void Start(Action body)
	{
		var context = new Copy();
		Assembly tests = context.LoadFromAssemblyName(typeof(Fresh).Assembly.GetName());
		MethodBase method = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
		object target = Carry(body.Target, tests, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
		try
		{
			method.Invoke(target, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			// The copy is let go, so the tests that follow don't carry every earlier start's world.
			context.Unload();
		}
	}

	// The value as the copy sees it: objects of the project's own types are copied field by field
	// into the copy's types; anything else (strings, numbers, the framework's objects) is shared.
	static object Carry(object value, Assembly tests, Dictionary<object, object> done)
	{
		if (value == null || !Own.Contains(value.GetType().Assembly.GetName().Name))
			return value;
		if (done.TryGetValue(value, out object copy))
			return copy;
		Type type = tests.GetType(value.GetType().FullName, true);
		copy = RuntimeHelpers.GetUninitializedObject(type);
		done[value] = copy;
		for (Type from = value.GetType(), to = type; from != null; from = from.BaseType, to = to.BaseType)
			foreach (FieldInfo f in from.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				to.GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.SetValue(copy, Carry(f.GetValue(value), tests, done));
		return copy;
	}

	// The project's assemblies loaded anew, and Newtonsoft.Json, whose caches keep the types they
	// have seen (and so the copy); the framework, xunit and the other packages are shared.
	class Copy : AssemblyLoadContext
	{
		public Copy() : base(isCollectible: true) { }

		protected override Assembly Load(AssemblyName name)
		{
			return Own.Contains(name.Name) || name.Name == "Newtonsoft.Json" ? LoadFromAssemblyPath(Path.Combine(Folder, name.Name + ".dll")) : null;
		}
	}
}
