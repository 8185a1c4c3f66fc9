namespace A
{
	public partial class DibBitmap : DisposableBase, IDibBitmap
	{
		/// <summary>
		/// The pixel block. Pixels held in a managed array are copied once into a native block,
		/// which the dispose path frees with the rest.
		/// </summary>
		public System.IntPtr GetBits()
		{
			if (BFN.I(this.bitsPointer, System.IntPtr.Zero) && this.bitsData != null)
			{
				this.bitsPointer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(this.bitsData.Length);
				System.Runtime.InteropServices.Marshal.Copy(this.bitsData, 0, this.bitsPointer, this.bitsData.Length);
			}
			return this.bitsPointer;
		}
	}
}
