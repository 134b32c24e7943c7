// Stand-in for the VoxelBusters native share plug-in: prints what would be shared, then reports it closed.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins {

	public class ShareSheet {
		public string Text;
		public string URL;
		internal Texture2D image;

		public void AttachImage(Texture2D image) {
			this.image = image;
		}
	}

	public enum eShareResult { CLOSED }

	public static class NPBinding {
		public static readonly UI UI = new UI();
		public static readonly Sharing Sharing = new Sharing();
	}

	public class UI {
		public void SetPopoverPointAtLastTouchPosition() {
		}
	}

	public class Sharing {
		public void ShowView(ShareSheet sheet, Action<eShareResult> callback) {
			string size = sheet.image == null ? "none" : sheet.image.width + " x " + sheet.image.height;
			Debug.Log("Share: " + sheet.Text + " | " + sheet.URL + " | image " + size);
			if (callback != null) {
				callback(eShareResult.CLOSED);
			}
		}
	}
}
