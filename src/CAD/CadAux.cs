using System;
using System.IO;
using Teigha.DatabaseServices;
using Teigha.GraphicsSystem;

namespace CADView.CAD {
	// Aux lives in CadAux.cs: AUX is a device name on Windows, so Aux.cs could not be checked out there.
	public static class Aux {
		//当前布局的活动视口: 模型空间为当前视口表记录, 图纸空间为布局的整体视口 (第一个)
		public static ObjectId active_viewport_id (Database database) {
			if (database.TileMode) {
				return database.CurrentViewportTableRecordId;
			}
			using (Layout layout = current_layout(database)) {
				return layout.GetViewports()[0];
			}
		}

		//按当前布局指定的打印样式表, 从 DDPLOTSTYLEPATHS 所指的文件夹中准备; 布局未指定或文件夹中没有时不用打印样式
		public static void preparePlotstyles (Database database, ContextForDbDatabase ctx) {
			using (Layout layout = current_layout(database)) {
				String file = Path.Combine(Environment.GetEnvironmentVariable("DDPLOTSTYLEPATHS") ?? "", layout.CurrentStyleSheet);
				ctx.PlotStyleSheet = (layout.CurrentStyleSheet.Length > 0 && File.Exists(file)) ? file : null;
			}
		}

		private static Layout current_layout (Database database) {
			using (BlockTableRecord space = (BlockTableRecord)database.CurrentSpaceId.GetObject(OpenMode.ForRead)) {
				return (Layout)space.LayoutId.GetObject(OpenMode.ForRead);
			}
		}
	}
}
