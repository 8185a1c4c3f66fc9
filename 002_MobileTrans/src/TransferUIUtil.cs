/*
 * Holds one process-wide helper that shows windows as sheets on DocWindow and can block until a
 * sheet finishes. ShowModalWindow moves to the main thread and calls ShowWindowSheetForrespond
 * unless the current modal window already has a sheet. ShowWindowSheetForrespond starts the sheet
 * and then runs a modal loop on DocWindow. SheetWindowDidEnd, registered as the sheet's end
 * selector, records the return code and stops that loop, so the blocking call returns the code.
 * DocWindow must be set first, or nothing is shown.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.WebKit;
using MonoMac.AppKit;
using ZALRELIN.Configuration;

namespace MobileTrans
{
    public class TransferUIUtil: NSObject
    {
        private TransferUIUtil ()
        {
        }

        private static volatile TransferUIUtil _instance = null;
        private static readonly object lockHelper = new object ();

        public NSWindow DocWindow { get; set; }

        /// <summary>
        /// Double-checked locking: once the instance exists, the volatile read lets callers skip
        /// the lock. The second check inside the lock stops two racing threads from each creating
        /// an instance.
        /// </summary>
        public static TransferUIUtil SharedInstance()
        {
            if (_instance == null) {
                lock (lockHelper) {
                    if (_instance == null) {
                        _instance = new TransferUIUtil ();
                    }
                }
            }
            return _instance;
        }

        public void ShowModalWindow(NSWindow window)
        {
            lock (this) {
                InvokeOnMainThread (delegate {
                    NSWindow mainWindow = NSApplication.SharedApplication.ModalWindow as NSWindow;
                    if (mainWindow == null || mainWindow.AttachedSheet == null) {
                        ShowWindowSheetForrespond(window);
                    }
                });
            }
        }

        [Export("ShowWindowSelector:")]
        public void ShowWindowSelector(NSObject obj)
        {
            if (DocWindow == null) {
                return;
            }
            NSWindow newWin = obj as NSWindow;
            NSApplication.SharedApplication.BeginSheet (newWin, DocWindow);
        }

        public int ShowModalWindowSelector (NSObject obj){
            NSWindow newWin = obj as NSWindow;
            return NSApplication.SharedApplication.RunModalForWindow (newWin);
        }

        [Export("ShowWindowSheetForrespond:")]
        public int ShowWindowSheetForrespond(NSObject obj)
        {
            if (DocWindow == null) {
                return 0;
            }
            // Reset here so that a run that ends without the callback firing reports 0 rather than
            // the previous sheet's code.
            sheetRetCode = 0;
            NSWindow newWin = obj as NSWindow;
            NSApplication.SharedApplication.BeginSheet (newWin, DocWindow,this,new MonoMac.ObjCRuntime.Selector ("sheetDidEnd:returnCode:contextInfo:"),new IntPtr (0));
            NSApplication.SharedApplication.RunModalForWindow (DocWindow);
            return sheetRetCode;
        }

        int sheetRetCode;
        [Export("sheetDidEnd:returnCode:contextInfo:")]
        public void SheetWindowDidEnd(NSWindow sheet, int retCode, nint contextInfo)
        {
            sheetRetCode = retCode;
            sheet.OrderOut (this);
            // Ends the RunModalForWindow loop started in ShowWindowSheetForrespond, which then
            // returns retCode.
            NSApplication.SharedApplication.StopModalWithCode (retCode);
        }

    }
}
