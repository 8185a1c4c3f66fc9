using System;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MobileTrans.UI;
using Product.Registration;
using RegisterManager = A.RegisterManager;
using WSHPHelper = A.HelperService;

namespace MobileTrans
{
	/// <summary>
	/// The application's delegate: on launch it opens the window framework (Transface), creates the
	/// MainController and hands the window's callbacks to it. The registration state comes from the
	/// registration manager; the register sheet is the registration controller's. The registration
	/// manager's binding takes its class and selector names from a hidden string table that this
	/// build cannot read: it then cannot be loaded, and the program runs unregistered.
	/// </summary>
	public class AppDelegate : NSApplicationDelegate
	{
		Transface transUI;
		MainController mainController;
		RegisterManager registerManager;
		RegisterCtl register;
		FunctionOrderFrontPlace registerPlace;
		FunctionOrderFrontPlace buyPlace;

		public RegisterCtl Register {
			get { return register; }
		}

		public override void FinishedLaunching (NSObject notification)
		{
			Syromex.CBS.ProductClient.InitializeWithHelper (new WSHPHelper ());
			try {
				registerManager = new RegisterManager ();
			} catch (TypeInitializationException e) {
				Console.WriteLine ("The registration manager cannot be loaded, the program runs unregistered: " + e.InnerException.Message);
			}
			register = new RegisterCtl ();
			transUI = new Transface ();
			mainController = new MainController ();
			mainController.InitializeComponent (transUI);
			transUI.TransferWindow.Delegate = mainController;
			transUI.Delegate = new MainTransfaceDelegate (this, mainController, transUI);
			transUI.CollectDelegate = new MainDataCollectDelegate (this);
		}

		public bool IsRegistered ()
		{
			return registerManager != null && registerManager.IsRegistered ();
		}

		/// <summary>The e-mail address the program is registered to.</summary>
		public string RegEmmail ()
		{
			return registerManager == null ? string.Empty : registerManager.RegEmail ();
		}

		public void SetRegisterPlace (FunctionOrderFrontPlace place)
		{
			registerPlace = place;
		}

		public void SetBuyPlace (FunctionOrderFrontPlace place)
		{
			buyPlace = place;
		}

		/// <summary>Where the register window was last opened from, for the usage data.</summary>
		public FunctionOrderFrontPlace RegisterPlace {
			get { return registerPlace; }
		}

		/// <summary>Where the buy page was last opened from, for the usage data.</summary>
		public FunctionOrderFrontPlace BuyPlace {
			get { return buyPlace; }
		}
	}
}
