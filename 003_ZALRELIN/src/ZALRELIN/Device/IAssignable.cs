namespace ZALRELIN.Device
{
	using System;

	/// <summary>
	/// Defines a generic interface used to copy the values from the source into the target object. 
	/// </summary>
	/// <typeparam name="T">A type of source and target objects.</typeparam>
	public interface IAssignable<T>
	{
		/// <summary>
		/// Copies the values from the given object.
		/// </summary>
		/// <param name="source">The source object to copy values from.</param>
		/// <exception cref="System.ArgumentException">The values are the same or can't be copied.</exception>
		/// <exception cref="System.ArgumentNullException">The source object is null.</exception>
		/// <exception cref="System.InvalidOperationException">The operation can't be performed.</exception>
		void Assign(T source);
	}
}
