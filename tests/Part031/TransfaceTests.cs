using System.Collections.Generic;
using MobileTrans.UI;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Xunit;

namespace Tests.Part031
{
	public class TransfaceTests
	{
		/// <summary>The window's side: records what the program sends and answers as the window does.</summary>
		class Window
		{
			public static Window Last;
			public NSObject Delegate;
			public List<string> Seen = new List<string> ();

			public Window ()
			{
				Last = this;
			}

			[Export ("setDelegate:")]
			public void SetDelegate (NSObject d)
			{
				Delegate = d;
			}

			[Export ("mobile:didChangeTotalCapacity:")]
			public void Capacity (int mobile, long size)
			{
				Seen.Add (mobile + ":" + size);
			}

			[Export ("mobile:didChangeName:")]
			public void Name (int mobile, string name)
			{
				Seen.Add (mobile + ":" + name);
			}

			[Export ("commonAlert:withString:")]
			public NSAlert Alert (int id, string text)
			{
				Seen.Add (id + ":" + text);
				return new NSAlert ();
			}
		}

		class Program : TransfaceDelegate
		{
			public int Started;

			public override void StartTransfer ()
			{
				Started++;
			}
		}

		public TransfaceTests ()
		{
			LibObjc.RegisterClass ("Transface", typeof (Window));
		}

		[Fact]
		public void WindowMessagesCarryTheirValuesAndCallbacksReachTheProgram ()
		{
			Transface ui = new Transface ();
			Program program = new Program ();
			ui.Delegate = program;
			ui.ChangeMobileTotalCapacity (MobileIdentifier.kMobileIdentifier_Target, 68719476736L);
			ui.ChangeMobileName (MobileIdentifier.kMobileIdentifier_Source, "Pixel");
			NSAlert alert = ui.CommonAlertWithString (TransferAlertID.kTransferAlertID_TransLimit6thDeviceTip, "5");

			Assert.Equal (new [] { "1:68719476736", "0:Pixel", "25:5" }, Window.Last.Seen);
			Assert.NotNull (alert);
			LibObjc.objc_msgSend (Window.Last.Delegate.Handle, Selector.GetHandle ("startTransfer"));
			Assert.Equal (1, program.Started);
		}
	}
}
