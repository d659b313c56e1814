/*
 * Keeps the viewer to one process. If another process with the same name is running, the file and
 * caller window are passed to it through shared memory and a message; otherwise a new Form1 is
 * centred, loaded and run.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace CADView{
	public class SoftHelper{
		private const int SW_SHOWNORMAL = 1;		//窗口还原

		private static void HandleRunningInstance (Process instance, string cadfile, System.IntPtr wnd) {
			IntPtr MainWindowHandle = instance.MainWindowHandle;
			// When the process reports no main window, the window titled CADView is looked up, and
			// it is used only if it belongs to that same process.
			if (MainWindowHandle.ToInt32 () == 0) {
				MainWindowHandle = winApi.FindWindow (null, "CADView");
				Int32 process_id = -1;
				winApi.GetWindowThreadProcessId (MainWindowHandle, out process_id);
				if (process_id != instance.Id) {
					return;	//有其他cadview进程的窗口
				}
			}
			if (MainWindowHandle.ToInt32 () != 0) {	//如果窗口可用
				memory mem = new memory ();
				mem.Write (cadfile, wnd.ToInt32());
				// SendMessage waits until the other window has handled the message, so it reads
				// the shared memory before this process moves on.
				winApi.SendMessage (MainWindowHandle, Form1.WM_CHANGE_CAD_END, 0, 0);
				winApi.ShowWindowAsync (MainWindowHandle, SW_SHOWNORMAL);
				winApi.SetForegroundWindow (MainWindowHandle);
			}
		}

		private static Process RunningInstance () {
			Process currentProcess = Process.GetCurrentProcess ();
			Process[] processes = Process.GetProcessesByName (currentProcess.ProcessName);
			foreach (Process process in processes) {
				// Returns the first other process with this program's name, or null if there is
				// none.
				if (process.Id != currentProcess.Id) {
					return process;
				}
			}
			return null;
		}

		public static void SoftSingle<T>(string cadfile, IntPtr wnd) where T : Form1, new() {
			Process instance = RunningInstance();
			if(instance == null) {
				T form = new T();
				if(form != null) {
					form.CenterFormWnd(wnd);
					if(form.OpenFile(cadfile)) {
						Application.Run(form);
					}
					else {
						form.RemoveRes();
					}
				}
			}
			else {
				HandleRunningInstance(instance, cadfile, wnd);
			}
		}
	}
}
