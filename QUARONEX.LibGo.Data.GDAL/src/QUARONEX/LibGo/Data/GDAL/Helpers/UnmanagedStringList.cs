/*
 * Wraps a native array of UTF-8 string pointers, terminated by a null pointer, together with its
 * entry count. It can build that array from managed strings, wrap an existing array with a known
 * or counted length, and convert the entries back to managed strings. The struct never frees
 * itself, so FreeMemory has to be called explicitly.
 */
using System;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers.StringEncoding;

namespace QUARONEX.LibGo.Data.GDAL.Helpers
{
	public readonly unsafe struct UnmanagedStringList
	{
		public readonly int nCount;
		public readonly byte** paList;

		public UnmanagedStringList(string[] data)
		{
			if (data == null || data.Length == 0)
			{
				nCount = 0;
				paList = null;
				return;
			}

			nCount = data.Length;
			// One extra pointer slot holds the terminating null, so three strings take four slots.
			paList = (byte**)Marshal.AllocHGlobal((nCount + 1) * IntPtr.Size);

			for (int i = 0; i < data.Length; i++)
				paList[i] = (UnsafeUtf8Encoder.StringToUtf8Pointer(data[i]));
			paList[data.Length] = null;
		}

		public UnmanagedStringList(int nCount, byte** paList)
		{
			this.nCount = nCount;
			this.paList = paList;
		}

		/// <summary>
		/// The count is found by walking the array up to the first null pointer. A null array gives
		/// a count of zero.
		/// </summary>
		public UnmanagedStringList(byte** paList)
		{
			this.paList = paList;

			this.nCount = 0;
			if (paList != null)
			{
				while (*(paList + this.nCount) != null)
					this.nCount++;
			}
		}

		public void FreeMemory()
		{
			for (int i = 0; i < nCount; i++)
				Marshal.FreeHGlobal(new IntPtr(paList[i]));

			Marshal.FreeHGlobal(new IntPtr(paList));
		}

		public string[] GetManagedStringList()
		{
			var ret = new string[nCount];

			for (int i = 0; i < ret.Length; i++)
				ret[i] = UnsafeUtf8Encoder.Utf8PointerToString(paList[i]);

			return ret;
		}
	}
}
