using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers
{
	/// <summary>
	/// An interface for a 2D data container
	/// </summary>
	/// <typeparam name="TPixelType">The type of items to store in the current instance</typeparam>
	public interface ISpan2D<TPixelType> : ISpan2D
	{
		/// <summary>
		/// Gets a reference to a specified index in the current buffer
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		TPixelType this[int x, int y] { get; set; }

		/// <summary>
		/// Gets a reference to the element at a specified position
		/// </summary>
		/// <param name="index">The 2D position of the item to retrieve</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		TPixelType this[Index2 index] { get; set; }
		
		/// <summary>
		/// Returns the value at a specified position
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		TPixelType GetValue(int x, int y);
		
		/// <summary>
		/// Returns the value at a specified position
		/// </summary>
		/// <param name="index">The 2D position of the item to retrieve</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		TPixelType GetValue(Index2 index);

		/// <summary>
		/// Returns the value at a specified position
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Experienced users only. Bypasses validation checks.</remarks>
		TPixelType GetValueUnsafe(int x, int y);
		
		/// <summary>
		/// Returns the value at a specified position
		/// </summary>
		/// <param name="index">The 2D position of the item to retrieve</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Experienced users only. Bypasses validation checks.</remarks>
		TPixelType GetValueUnsafe(Index2 index);

		/// <summary>
		/// Gets a reference to a specified index in the current buffer.
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Dangerous method. Only for perfectly prepared environments.</remarks>
		ref TPixelType GetDangerousRefValue(int x, int y);

		/// <summary>
		/// Gets a reference to the element at a specified position
		/// </summary>
		/// <param name="index">The 2D position of the item to retrieve</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Dangerous method. Only for perfectly prepared environments.</remarks>
		ref TPixelType GetDangerousRefValue(Index2 index);

		/// <summary>
		/// Gets a reference to a specified index in the current buffer.
		/// The indices are not validated, and this extension is not protected by memory checks, hence making this extension unsafe
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Dangerous method. Only for perfectly prepared environments.</remarks>
		ref TPixelType GetDangerousRefValueUnsafe(int x, int y);
		
		/// <summary>
		/// Returns the value at a specified position
		/// </summary>
		/// <param name="index">The 2D position of the item to retrieve</param>
		/// <returns>A reference to the item in the specified index</returns>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Dangerous method. Only for perfectly prepared environments.</remarks>
		ref TPixelType GetDangerousRefValueUnsafe(Index2 index);
		
		
		/// <summary>
		/// Tries to get the value of a specified index.
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <param name="value">The value at the given indices. If the index do not exists, the value will be the default for TPixelType.  </param>
		/// <returns>True, if all went well, false if a index is out of range.</returns>
		bool TryGetValue(int x, int y, out TPixelType value);

		/// <summary>
		/// Tries to get the value of a specified index.
		/// </summary>
		/// <param name="index">The index to get the value. </param>
		/// <param name="value">The value at the given index. If the index do not exists, the value will be the default for TPixelType.  </param>
		/// <returns>True, if all went well, false if a index is out of range.</returns>
		bool TryGetValue(Index2 index, out TPixelType value);

		/// <summary>
		/// Sets the value at the given indices
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <param name="value">The value to set</param>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		void SetValue(int x, int y, TPixelType value);
		
		/// <summary>
		/// Sets the value at the given indices
		/// </summary>
		/// <param name="index">The position to set the value</param>
		/// <param name="value">The value to set</param>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		void SetValue(Index2 index, TPixelType value);

		/// <summary>
		/// Sets the value at the given indices.
		/// The indices are not validated, and this extension is not protected by memory checks, hence making this extension unsafe.
		/// </summary>
		/// <param name="x">The horizontal index to map to</param>
		/// <param name="y">The vertical index to map to</param>
		/// <param name="value">The value to set</param>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Experienced users only. Bypasses validation checks.</remarks>
		void SetValueUnsafe(int x, int y, TPixelType value);
		
		/// <summary>
		/// Sets the value at the given indices.
		/// The indices are not validated, and this extension is not protected by memory checks, hence making this extension unsafe.
		/// </summary>
		/// <param name="index">The position to set the value</param>
		/// <param name="value">The value to set</param>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Experienced users only. Bypasses validation checks.</remarks>
		void SetValueUnsafe(Index2 index, TPixelType value);

		/// <summary>
		/// Sets a range of values given an index and a range
		/// </summary>
		/// <param name="indexExtent">The index extent to set the value</param>
		/// <param name="value">The value</param>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		void SetRange(in IndexExtent indexExtent, TPixelType value);

		/// <summary>
		/// Sets a range of values given an index and a range.
		/// The range is not validated, and this extension is not protected by memory checks, hence making this extension unsafe.
		/// </summary>
		/// <param name="indexExtent">The index extent to set the values to</param>
		/// <param name="value">The value to set</param>
		/// <exception cref="IndexOutOfRangeException">Thrown when at least one index is invalid</exception>
		/// <remarks>Experienced users only. Bypasses validation checks.</remarks>
		void SetRangeUnsafe(in IndexExtent indexExtent, TPixelType value);
	}
}
