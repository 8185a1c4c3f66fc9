namespace A
{
	public class CRM : System.Collections.IEnumerable, IConvertSourceList
	{
		public CRM(XQM I)
		{
			this.owner = I;
		}
		/// <summary>
		/// Builds a source with no file provider, so the DRM opens and decodes the file by name
		/// alone.
		/// </summary>
		public IConvertSource I(string I, DecodeModel Z, double AB)
		{
			DRM item = new DRM(this.owner, I, Z, AB);
			this.items.Add(item);
			return item;
		}
		/// <summary>
		/// Builds a source that reads the file through the given provider instead of by path.
		/// </summary>
		public IConvertSource I(string I, IEngineFileProvider Z, DecodeModel AB, double BB)
		{
			DRM item = new DRM(this.owner, I, Z, AB, BB);
			this.items.Add(item);
			return item;
		}
		/// <summary>
		/// List.RemoveAt throws ArgumentOutOfRangeException for an index outside 0..BB-1. The
		/// removed DRM stays undisposed.
		/// </summary>
		public void Z(int I)
		{
			this.items.RemoveAt(I);
		}
		public void AB()
		{
			this.items.Clear();
		}
		public int BB
		{
			get
			{
				return this.items.Count;
			}
		}
		/// <summary>
		/// Both indexers read the same list, so index i gives the same object through either view.
		/// </summary>
		IConvertSource IConvertSourceList.this[int I]
		{
			get
			{
				return this.items[I];
			}
		}
		[System.Runtime.CompilerServices.IndexerName("CB")]
		public DRM this[int I]
		{
			get
			{
				return this.items[I];
			}
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
		private XQM owner;
		private System.Collections.Generic.List<DRM> items = new System.Collections.Generic.List<DRM>();
	}
}
