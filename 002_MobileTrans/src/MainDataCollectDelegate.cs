using MobileTrans.UI;

namespace MobileTrans
{
	/// <summary>
	/// The window's usage data: what it collects goes to the product client, and it asks where the
	/// register and buy pages were opened from.
	/// </summary>
	public class MainDataCollectDelegate : TransfaceDataCollectDelegate
	{
		readonly AppDelegate app;

		public MainDataCollectDelegate (AppDelegate app)
		{
			this.app = app;
		}

		public override void CollectData (string target, string key, DataCollectType type)
		{
			switch (type) {
			case DataCollectType.kDataCollectType_AutoCreated:
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect (target, key);
				break;
			case DataCollectType.kDataCollectType_CustomString:
				Syromex.CBS.ProductClient.CustomStringDataCollect (target, key);
				break;
			default:
				Syromex.CBS.ProductClient.CommIncreaseDataCollect (target, key);
				break;
			}
		}

		public override FunctionOrderFrontPlace BuyOrderFrontPlace ()
		{
			return app.BuyPlace;
		}

		public override FunctionOrderFrontPlace RegisterOrderFrontPlace ()
		{
			return app.RegisterPlace;
		}
	}
}
