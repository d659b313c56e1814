// Stand-in for Teigha .NET (a commercial CAD SDK that no registry here serves): Teigha.Runtime.
// Only what CADView calls; see README.md.
using System;
using System.Collections.Generic;
using Teigha.GraphicsSystem;

namespace Teigha.Runtime
{
	// The SDK's runtime; the stand-in has nothing to start or stop.
	public class Services : IDisposable
	{
		public void Dispose() { }
	}

	public static class SystemObjects
	{
		public static readonly DynamicLinker DynamicLinker = new DynamicLinker();
	}

	public class DynamicLinker
	{
		// The one module there is: the GDI device, drawing with System.Drawing.
		public object LoadModule(string moduleName, bool silent, bool addReference)
		{
			if (moduleName != "WinGDI.txv")
				throw new ArgumentException("no such module: " + moduleName);
			return new GsModule();
		}
	}

	public class RxVariant
	{
		internal readonly object Value;
		public RxVariant(Int32 value) { Value = value; }
		public RxVariant(IntPtr value) { Value = value; }
		public RxVariant(bool value) { Value = value; }
	}

	// Named values, such as a device's properties: only the names it was made with can be set.
	public class Dictionary : IDisposable
	{
		readonly Dictionary<string, RxVariant> values = new Dictionary<string, RxVariant>();

		internal Dictionary(params string[] names)
		{
			foreach (string name in names)
				values[name] = null;
		}

		internal RxVariant this[string name] { get { return values[name]; } }

		public bool Contains(string name) { return values.ContainsKey(name); }

		public void AtPut(string name, RxVariant value)
		{
			if (!Contains(name))
				throw new KeyNotFoundException(name);
			values[name] = value;
		}

		public void Dispose() { }
	}
}
