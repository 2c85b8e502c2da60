using System.Runtime.InteropServices;

namespace QUARONEX.LibViewer.View3D.Helpers.UserInput
{
	/// <summary>
	/// The Windows touch gestures (WM_GESTURE) of the 3D view window: zoom, pan, rotate,
	/// two-finger tap and press-and-tap. It enables them for the window and follows a gesture
	/// from its begin to its end message.
	/// </summary>
	public sealed class Gestures
	{
		private const int WM_GESTURE = 0x0119;
		private const int GID_BEGIN = 1;
		private const int GID_END = 2;
		private const int GID_ZOOM = 3;
		private const int GID_PAN = 4;
		private const int GID_ROTATE = 5;
		private const int GC_ALLGESTURES = 1;

		[StructLayout(LayoutKind.Sequential)]
		private struct GESTURECONFIG
		{
			public int dwID;
			public int dwWant;
			public int dwBlock;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct GESTUREINFO
		{
			public int cbSize;
			public int dwFlags;
			public int dwID;
			public IntPtr hwndTarget;
			public short ptsLocationX;
			public short ptsLocationY;
			public int dwInstanceID;
			public int dwSequenceID;
			public long ullArguments;
			public int cbExtraArgs;
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool SetGestureConfig(IntPtr hwnd, int dwReserved, int cIDs, [In] GESTURECONFIG[] pGestureConfig, int cbSize);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool CloseGestureInfoHandle(IntPtr hGestureInfo);

		/// <summary>True between the begin and the end message of a gesture.</summary>
		public bool IsGesturing { get; private set; }

		public Gestures(IntPtr handle)
		{
			var config = new[] { new GESTURECONFIG { dwID = 0, dwWant = GC_ALLGESTURES, dwBlock = 0 } };
			SetGestureConfig(handle, 0, config.Length, config, Marshal.SizeOf<GESTURECONFIG>());
		}

		/// <summary>
		/// Handles a WM_GESTURE message; movingCamera tells whether it is a zoom, pan or rotate step
		/// (the gestures that move the camera). Returns whether the message was handled; begin and
		/// end messages and other messages are left to the default handling.
		/// </summary>
		public bool OnGesture(IntPtr handle, ref Message m, out bool movingCamera)
		{
			movingCamera = false;
			if (m.Msg != WM_GESTURE)
				return false;
			var info = new GESTUREINFO { cbSize = Marshal.SizeOf<GESTUREINFO>() };
			if (!GetGestureInfo(m.LParam, ref info))
				return false;
			switch (info.dwID)
			{
				case GID_BEGIN:
					IsGesturing = true;
					return false;
				case GID_END:
					IsGesturing = false;
					return false;
				case GID_ZOOM:
				case GID_PAN:
				case GID_ROTATE:
					movingCamera = true;
					break;
			}
			CloseGestureInfoHandle(m.LParam);
			return true;
		}
	}
}
