// Stand-in for Teigha .NET (a commercial CAD SDK that no registry here serves): Teigha.DatabaseServices.
// Only what CADView calls. The drawing database reads ASCII DXF, keeping its layouts, the LINE entities
// of each layout's block, $MEASUREMENT and which layout is current; other entities are skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Teigha.Geometry;
using Teigha.GraphicsSystem;

namespace Teigha.DatabaseServices
{
	/// <summary>
	/// Objects here are plain references: an ObjectId only wraps one, GetObject ignores the open
	/// mode and returns that same instance, and Dispose does nothing, whereas Teigha opens an
	/// object in the mode given and releases it on Dispose.
	/// </summary>
	public enum FileOpenMode { OpenForReadAndAllShare }
	public enum OpenMode { ForRead, ForWrite }
	public enum MeasurementValue { English, Metric }

	public class DBObject : IDisposable
	{
		internal Layout Layout;	// a viewport's layout
		public void Dispose() { }
	}

	public struct ObjectId
	{
		readonly DBObject target;
		internal ObjectId(DBObject target) { this.target = target; }
		public DBObject GetObject(OpenMode mode) { return target; }
	}

	public struct Extents3d
	{
		public Extents3d(Point3d min, Point3d max) : this() { MinPoint = min; MaxPoint = max; }
		public Point3d MinPoint { get; private set; }
		public Point3d MaxPoint { get; private set; }
	}

	public class Entity : DBObject
	{
		public Extents3d GeometricExtents { get; internal set; }
	}

	public class Line : Entity
	{
		internal readonly Point3d Start, End;

		internal Line(Point3d start, Point3d end)
		{
			Start = start;
			End = end;
			BoundBlock3d box = new BoundBlock3d();
			box.Set(start, end);
			GeometricExtents = new Extents3d(box.GetMinimumPoint(), box.GetMaximumPoint());
		}
	}

	public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
	{
		internal readonly string Name;
		internal readonly List<Line> Lines = new List<Line>();
		internal Layout Owner;

		internal BlockTableRecord(string name) { Name = name; }

		public ObjectId LayoutId { get { return new ObjectId(Owner); } }

		public IEnumerator<ObjectId> GetEnumerator() { return Lines.Select(l => new ObjectId(l)).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	// Model space's active viewport.
	public class ViewportTableRecord : DBObject { }

	// A paper layout's overall viewport.
	public class Viewport : DBObject
	{
		public int Number { get { return 1; } }
	}

	public class Layout : DBObject
	{
		internal readonly string Name;
		internal readonly BlockTableRecord Block;
		internal readonly DBObject Viewport;
		View view;

		internal Layout(string name, BlockTableRecord block, string styleSheet)
		{
			Name = name;
			Block = block;
			block.Owner = this;
			CurrentStyleSheet = styleSheet;
			Viewport = block.Name.Equals("*Model_Space", StringComparison.OrdinalIgnoreCase) ? new ViewportTableRecord() : (DBObject)new Viewport();
			Viewport.Layout = this;
		}

		public string CurrentStyleSheet { get; private set; }

		public ObjectId[] GetViewports() { return new[] { new ObjectId(Viewport) }; }

		// The view that the layout's active viewport holds; until one is set, it shows all the lines.
		internal View View
		{
			get { return view ?? (view = new View(this)); }
			set { view = value; }
		}
	}

	public struct DBDictionaryEntry
	{
		public DBDictionaryEntry(string key) : this() { Key = key; }
		public string Key { get; private set; }
	}

	public class DBDictionary : DBObject, IEnumerable
	{
		readonly ICollection<string> keys;
		internal DBDictionary(ICollection<string> keys) { this.keys = keys; }
		public int Count { get { return keys.Count; } }
		public IEnumerator GetEnumerator() { return keys.Select(k => new DBDictionaryEntry(k)).GetEnumerator(); }
	}

	public class LayoutEventArgs : EventArgs { }

	public class LayoutManager
	{
		readonly Database database;
		internal LayoutManager(Database database) { this.database = database; }

		// The working database's.
		public static LayoutManager Current { get { return HostApplicationServices.WorkingDatabase.LayoutManager; } }

		public event EventHandler<LayoutEventArgs> LayoutSwitched;

		public string CurrentLayout
		{
			get { return database.Current.Name; }
			set
			{
				database.Current = database.Layouts[value];
				if (LayoutSwitched != null)
					LayoutSwitched(this, new LayoutEventArgs());
			}
		}
	}

	public abstract class HostApplicationServices
	{
		public static HostApplicationServices Current { get; set; }
		public static Database WorkingDatabase { get; set; }
	}

	public class Database : IDisposable
	{
		// Layouts by name, in key order as the layout dictionary keeps them.
		internal readonly SortedList<string, Layout> Layouts = new SortedList<string, Layout>(StringComparer.Ordinal);
		internal readonly LayoutManager LayoutManager;
		internal Layout Current;

		/// <summary>
		/// Both arguments are ignored and the database starts empty, with no current layout until
		/// ReadDwgFile sets one; in Teigha, buildDefaultDrawing true builds a default drawing.
		/// </summary>
		public Database(bool buildDefaultDrawing, bool noDocument) { LayoutManager = new LayoutManager(this); }

		public MeasurementValue Measurement { get; private set; }
		public ObjectId LayoutDictionaryId { get { return new ObjectId(new DBDictionary(Layouts.Keys)); } }
		/// <summary>
		/// Read-only here and derived from the current layout's viewport; Teigha's TileMode can
		/// also be set to switch between model and paper space.
		/// </summary>
		public bool TileMode { get { return Current.Viewport is ViewportTableRecord; } }
		public ObjectId CurrentSpaceId { get { return new ObjectId(Current.Block); } }
		public ObjectId CurrentViewportTableRecordId
		{
			get { return new ObjectId(Layouts.Values.First(l => l.Viewport is ViewportTableRecord).Viewport); }
		}

		// Reads an ASCII DXF file; anything else (a DWG among them) throws.
		public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
		{
			// The open mode, the code-page flag and the password are all ignored; only the
			// group-code pairs of the file decide what is read.
			string[] text = File.ReadAllLines(fileName);
			var header = new Dictionary<string, string>();
			var blocks = new Dictionary<string, BlockTableRecord>();
			var objects = new List<KeyValuePair<string, Dictionary<int, string>>>();
			string variable = null;
			for (int i = 0; i + 1 < text.Length; i += 2) {
				int code = int.Parse(text[i], CultureInfo.InvariantCulture);
				string value = text[i + 1].Trim();
				if (code == 0) {
					variable = null;
					objects.Add(new KeyValuePair<string, Dictionary<int, string>>(value, new Dictionary<int, string>()));
				}
				else if (code == 9)
					variable = value;
				else if (variable != null)
					header[variable] = value;
				else if (objects.Count > 0)
					objects[objects.Count - 1].Value[code] = value;	// of a repeated code, the last
			}
			if (objects.Count == 0 || objects.Last().Key != "EOF")
				throw new InvalidDataException("not an ASCII DXF file: " + fileName);
			foreach (var o in objects.Where(o => o.Key == "BLOCK_RECORD"))
				blocks[o.Value[5]] = new BlockTableRecord(o.Value[2]);
			foreach (var o in objects.Where(o => o.Key == "LINE"))
				blocks[o.Value[330]].Lines.Add(new Line(Point(o.Value, 10), Point(o.Value, 11)));
			foreach (var o in objects.Where(o => o.Key == "LAYOUT")) {
				string sheet;
				Layouts.Add(o.Value[1], new Layout(o.Value[1], blocks[o.Value[330]], o.Value.TryGetValue(7, out sheet) ? sheet : ""));
			}
			string tileMode, measurement;
			bool model = !header.TryGetValue("$TILEMODE", out tileMode) || tileMode == "1";
			Current = Layouts.Values.First(l => model ? l.Viewport is ViewportTableRecord
				: l.Block.Name.Equals("*Paper_Space", StringComparison.OrdinalIgnoreCase));
			Measurement = header.TryGetValue("$MEASUREMENT", out measurement) && measurement == "1" ? MeasurementValue.Metric : MeasurementValue.English;
		}

		static Point3d Point(Dictionary<int, string> values, int code)
		{
			string z;
			return new Point3d(double.Parse(values[code], CultureInfo.InvariantCulture), double.Parse(values[code + 10], CultureInfo.InvariantCulture),
				values.TryGetValue(code + 20, out z) ? double.Parse(z, CultureInfo.InvariantCulture) : 0);
		}

		public void Dispose() { }
	}

	// The active viewport's data: the view it holds.
	public class AbstractViewportData : IDisposable
	{
		readonly Layout layout;
		public AbstractViewportData(DBObject viewport) { layout = viewport.Layout; }
		public View GsView { get { return layout.View; } }
		public void SetView(View view) { layout.View = view; }
		public void Dispose() { }
	}

	public class AbstractViewPE : IDisposable
	{
		readonly View view;
		public AbstractViewPE(View view) { this.view = view; }

		// The extents of the view's lines in eye coordinates; false where there are none.
		public bool GetViewExtents(BoundBlock3d box) { return view.Extents(box); }

		// Fits the view to a box in eye coordinates.
		public void ZoomExtents(BoundBlock3d box) { view.ZoomExtents(box); }

		public void Dispose() { }
	}
}
