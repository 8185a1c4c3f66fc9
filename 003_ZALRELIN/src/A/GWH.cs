namespace A
{
	/// <summary>
	/// Receives an item's removal, change and owner notifications.
	/// </summary>
	public interface GWH
	{
		void ListRemove(FWH item);

		void OZ(FWH I, JWH Z);

		void PZ(FWH I, JWH Z);

		void QZ(FWH I, IWH Z);

		void RZ(FWH I, IWH Z);
	}
}
