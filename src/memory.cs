/*
 * Passes a file path and a window handle between viewer processes through a named 10000-byte
 * memory-mapped region guarded by a named mutex. The handle is stored at offset 0, the path length
 * in chars at offset 4, and the UTF-16 chars from offset 8, so a 3-char path takes 8+6=14 bytes.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace CADView
{
	public struct myData {
		public string file { get; set; }
		public int hwnd { get; set; }
	}
	public class memory
	{
		private static string name = "cadViewMemory";
		private static string mutexName = "cadViewMemory_mutex";
		private static Int32 capacity = 10000;
		private Mutex SyncNamed;
		private MemoryMappedFile mmf;

		public memory() {
			mmf = MemoryMappedFile.CreateOrOpen(name, capacity, MemoryMappedFileAccess.ReadWrite);
			try {
				// Trying to open the mutex first and creating it only on failure lets both
				// processes end up with the same named mutex.
				SyncNamed = Mutex.OpenExisting(mutexName);
			}
			catch (WaitHandleCannotBeOpenedException) {
				SyncNamed = new Mutex(false, mutexName);
			}
		}

		public void Write(string file, int hwnd) {
			if (mmf != null)
			{
				SyncNamed.WaitOne();
				using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor()) {
					accessor.Write(0, hwnd);
					accessor.Write(4, file.Length);
					accessor.WriteArray(8, file.ToCharArray(), 0, file.Length);
				}
				SyncNamed.ReleaseMutex();
			}
		}

		public myData read()
		{
			myData result = new myData();
			if (mmf != null)
			{
				SyncNamed.WaitOne();
				using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor())
				{
					result.hwnd = accessor.ReadInt32(0);
					int length = accessor.ReadInt32(4);
					char[] chars = new char[length];
					accessor.ReadArray<char>(8, chars, 0, length);
					result.file = new string(chars);
				}
				SyncNamed.ReleaseMutex();
			}
			return result;
		}
	}
}
