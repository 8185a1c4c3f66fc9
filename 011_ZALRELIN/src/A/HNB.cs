/*
 * Runs nextStep.VF first when a next step is set and keeps its result, which is true when there is
 * none. Then, if removeDirectory is set and the directory named by Package.I under GMK.Z.Z.I
 * exists, it deletes that directory through BOK.I.
 */
using System;
using System.IO;

using Tasks;

using DWORD=System.UInt32;

namespace A {
	using SyncHandler=ZALRELIN.Device.SyncCompletedHandler;

	internal class HNB : ITK {
		public HNB(CNB owner, CWD context, XNB settings, SyncHandler handler, Object state
		) : base(handler, state) {
			this.owner=owner;
			this.context=context;
			this.settings=settings;
		}

		public Boolean VF(KGK task) {
			var result=true;
			if(null!=nextStep) {
				result=nextStep.VF(task);
			}

			if(removeDirectory) {
				var directory=new DirectoryInfo(Path.Combine(GMK.Z.Z.I, this.Package.I));
				if(directory.Exists) {
					BOK.I(directory.FullName, false, 3);
				}
			}

			return result;
		}

		public TNB Package {
			get {
				return package;
			}
		}

		private CNB owner;
		private CWD context;
		private XNB settings;
		private TNB package;
		private String label;
		private Boolean removeDirectory;
		private MNB nextStep;
	}
}
