/*
 * Wraps a device node and fills the base object's descriptive fields from that node, and from
 * driver information looked up through its parent. It then finds the node's matching interface
 * child by connection type. The constructors store the node and then call DF. VX and
 * ApplyDriverInfo write fields only between base.NHB and base.OHB, with OHB in a finally block. NY
 * maps a connection type to an interface GUID plus class, subclass and protocol values, which PY
 * and OHB use to search the node and then its NC children. RY reports a status from that search,
 * and equality and hashing follow the node.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using VirtualFS.Contents;

using DeviceHelper;

using Microsoft.Win32;

using Tasks;

using Utilities.Compression;
using Utilities.Dump;
using Utilities.Net;
using Utilities.Processes;
using Utilities.UI;

using DWORD=System.UInt32;

namespace A {
	public partial class GNB : DNB, LVD, SUD {
		public GNB(
				String instanceId, String name, String manufacturer, String model, String description,
				TUD connectionType, String driverName, String driverVersion,
				Boolean option
		) : base(
				instanceId, String.Empty, name, manufacturer, model, description,
				connectionType, driverName, driverVersion,
				option
		) {

			// The base constructor gets String.Empty where the other constructor passes the node's
			// KB. Here KB is read from the node built from the instance ID and, if non-empty,
			// written to XX.
			this.node=new ENB(instanceId);
			if(!String.IsNullOrEmpty(this.node.KB)) {
				XX=this.node.KB;
			}

			// DF runs only after node has been assigned, in both constructors.
			DF();
		}

		public GNB(
				ENB deviceNode, String name, String manufacturer, String model, String description,
				TUD connectionType, String driverName, String driverVersion,
				Boolean option
		) : base(
				deviceNode.EB, deviceNode.KB, name, manufacturer, model, description,
				connectionType, driverName, driverVersion,
				option
		) {

			this.node=deviceNode;

			DF();
		}

		/// <summary>
		/// After base.VX, and only when JY is not (UUD)4, the node's IB is copied to CY unless KY
		/// is set or IB equals either of two NOB strings ignoring case. JB is copied to DY unless
		/// LY is set, or JB starts with one of two strings, ends with one, or equals another.
		/// ApplyDriverInfo is retried on every call until it sets driverInfoApplied.
		/// </summary>
		protected override void VX() {
			base.VX();

			var deviceNode=node;
			if(null!=deviceNode) {
				// The finally guarantees base.OHB runs even if a property assignment throws
				// between the two calls.
				base.NHB();
				try {
					if((UUD)4!=JY) {
						if(!String.IsNullOrEmpty(deviceNode.IB)) {
							if(!KY&&!String.Equals(deviceNode.IB, NOB.I(1209), StringComparison.InvariantCultureIgnoreCase)&&!String.Equals(deviceNode.IB, NOB.I(3093), StringComparison.InvariantCultureIgnoreCase)) {
								CY=deviceNode.IB;
							}
						}

						if(!String.IsNullOrEmpty(deviceNode.JB)&&!LY) {
							if(!deviceNode.JB.StartsWith(NOB.I(4091), StringComparison.OrdinalIgnoreCase)&&!deviceNode.JB.StartsWith(NOB.I(1209), StringComparison.OrdinalIgnoreCase)&&!deviceNode.JB.EndsWith(NOB.I(1209), StringComparison.OrdinalIgnoreCase)&&!String.Equals(deviceNode.JB, NOB.I(3093), StringComparison.OrdinalIgnoreCase)) {
								DY=deviceNode.JB;
							}
						}
					}
					if(!driverInfoApplied) {
						ApplyDriverInfo(deviceNode);
					}
				} finally {
					base.OHB();
				}
			}
		}

		/// <summary>
		/// Reads driver details only when SOK.BB is true. Otherwise nothing happens and
		/// driverInfoApplied stays false, so VX tries again on its next call.
		/// </summary>
		private void ApplyDriverInfo(EVD deviceNode) {
			if(SOK.BB) {
				ApplyDriverInfo((Object)deviceNode);
			}
		}

		/// <summary>
		/// Looks up driver info by the parent's EB and the node's KB, choosing ZZD or ZYD by
		/// SOK.BB. With no parent or no info, all four strings stay empty and the IsNullOrEmpty
		/// checks below skip them.
		/// </summary>
		private void ApplyDriverInfo(Object source) {
			var deviceNode=MQB.I(source);
			String friendlyName=String.Empty, description=String.Empty, alternateName=String.Empty, version=String.Empty;
			var parent=deviceNode.MB;
			if(null!=parent) {
				if(SOK.BB) {
					var info=ZZD.I(parent.EB, deviceNode.KB);
					if(null!=info) {
						friendlyName=info.I.I;
						description=info.I.AB;
						alternateName=info.I.Z;
						version=info.I.CB;
					}
				} else {
					var info=ZYD.I(parent.EB, deviceNode.KB);
					if(null!=info) {
						friendlyName=info.DB;
						description=info.BB;
						alternateName=info.EB;
						version=info.CB;
					}
				}
			}

			base.NHB();
			try {
				if(!String.IsNullOrEmpty(friendlyName) && !KY) {
					CY=friendlyName;
				}
				// The alternate name is kept only when it differs from the description ignoring
				// case. For example, "X Driver" against "x driver" leaves ZX unchanged. Either
				// this or a non-empty description marks driver info as applied.
				if(!String.IsNullOrEmpty(alternateName)&&!String.Equals(alternateName, description, StringComparison.CurrentCultureIgnoreCase)) {
					ZX=alternateName;
					driverInfoApplied=true;
				}
				if(!String.IsNullOrEmpty(description)) {
					DY=description;
					driverInfoApplied=true;
				}

				// The version is parsed only if it starts with a digit and either IPB.I(EY, WOB.I)
				// holds or EY's major part is 0. For example, "2.1.0" over 0.0 becomes 2.1.0,
				// while "v2" is skipped. Strings System.Version rejects, such as "2" or "2.x",
				// throw and are logged through VPK.I instead of escaping.
				if(!CVK.I(version)) {
					if(Char.IsDigit(version, 0)) {
						if(IPB.I(EY, WOB.I) || EY.Major==0) {
							try {
								EY=new System.Version(version);
							} catch(Exception error) {
								VPK.I(NOB.I(4108), error);
							}
						}
					}
				}
			} finally {
				base.OHB();
			}
		}

		/// <summary>
		/// Any LVD is compared by node against its KBB, so two wrappers over equal nodes are equal.
		/// Other objects fall back to base equality. GetHashCode hashes the node too, keeping the
		/// two consistent.
		/// </summary>
		public override Boolean Equals(Object obj) {
			var other=obj as LVD;
			return (null!=other)? node.Equals(other.KBB) : base.Equals(obj);
		}

		public override int GetHashCode() {
			return (null!=node)? node.GetHashCode() : base.GetHashCode();
		}

		/// <summary>
		/// Moves the node to a new instance ID through OC and mirrors the ID into TB so both stay
		/// in step.
		/// </summary>
		public void MY(String instanceId) {
			node.OC(instanceId);
			TB=instanceId;
		}

		public Boolean NHB(out Guid interfaceGuid) {
			Int32 interfaceClass, interfaceSubclass, interfaceProtocol;
			return NY(out interfaceGuid, out interfaceClass, out interfaceSubclass, out interfaceProtocol);
		}

		public virtual Boolean NY(out Guid interfaceGuid, out Int32 interfaceClass, out Int32 interfaceSubclass, out Int32 interfaceProtocol) {
			return NY(KU, out interfaceGuid, out interfaceClass, out interfaceSubclass, out interfaceProtocol);
		}

		/// <summary>
		/// Types 1, 2 and 128 yield a CXD GUID plus class values, while types 4 and 8 yield class
		/// values with Guid.Empty. Any other type zeroes every output and returns false, and RY
		/// then falls back to the main node's own status.
		/// </summary>
		public static Boolean NY(TUD connectionType, out Guid interfaceGuid, out Int32 interfaceClass, out Int32 interfaceSubclass, out Int32 interfaceProtocol) {
			switch(connectionType) {
			case (TUD)1:
				interfaceGuid=CXD.HB;
				interfaceClass=0xff;
				interfaceSubclass=0x42;
				interfaceProtocol=0x1;
				return true;
			case (TUD)2:
				interfaceGuid=CXD.PB;
				interfaceClass=0x06;
				interfaceSubclass=0x01;
				interfaceProtocol=0x1;
				return true;
			case (TUD)128:
				interfaceGuid=CXD.OB;
				interfaceClass=0x08;
				interfaceSubclass=0x06;
				interfaceProtocol=0x50;
				return true;
			case (TUD)4:
				interfaceClass=0x02;
				interfaceSubclass=0x0b;
				interfaceProtocol=0x01;
				interfaceGuid=Guid.Empty;
				return true;
			case (TUD)8:
				interfaceClass=0xff;
				interfaceSubclass=0xff;
				interfaceProtocol=0xff;
				interfaceGuid=Guid.Empty;
				return true;
			}
			interfaceClass=0;
			interfaceSubclass=0;
			interfaceProtocol=0;
			interfaceGuid=Guid.Empty;
			return false;
		}

		public virtual Boolean OY(EVD deviceNode, Guid interfaceGuid, Int32 interfaceClass, Int32 interfaceSubclass, Int32 interfaceProtocol) {
			return deviceNode.BB(interfaceGuid, interfaceClass, interfaceSubclass, interfaceProtocol);
		}

		private Boolean IsAlternateInterface(EVD deviceNode) {
			return (0xff==deviceNode.ZB && 0x43==deviceNode.AC && 0x1==deviceNode.CC);
		}

		/// <summary>
		/// Checks the node itself first. Only if that fails does it call NC.AB and search the
		/// children with Guid.Empty and the 0xff/0x43/0x1 values, as IsAlternateInterface tests
		/// them.
		/// </summary>
		private EVD FindAlternateInterface() {
			var result=TOB.I;
			if(IsAlternateInterface(node)) {
				result=node;
			} else {
				node.NC.AB();
				result=node.NC.I(Guid.Empty, 0xff, 0x43, 0x1, true);
			}
			return result;
		}

		/// <summary>
		/// Only connection type 2 with a non-empty GUID matches by GUID through the virtual OY. A
		/// type 1 device, though NY gives it a GUID, uses the class-only search on the node and
		/// then its children. If nothing is found, an existing alternate interface makes the result
		/// null outright; only when none exists does OHB's GUID search run.
		/// </summary>
		public EVD PY() {
			var result=TOB.I;
			Guid interfaceGuid;
			Int32 interfaceClass, interfaceSubclass, interfaceProtocol;
			if(NY(out interfaceGuid, out interfaceClass, out interfaceSubclass, out interfaceProtocol)) {
				if((TUD)2==KU && 0!=interfaceGuid.CompareTo(Guid.Empty)) {
					result=PY(interfaceGuid, interfaceClass, interfaceSubclass, interfaceProtocol);
				} else {
					if(node.BB(interfaceClass, interfaceSubclass, interfaceProtocol)) {
						return node;
					} else {
						node.NC.AB();
						result=node.NC.I(interfaceClass, interfaceSubclass, interfaceProtocol, true);
					}
				}
			}
			if(null==result) {
				if(null!=FindAlternateInterface()) {
					return null;
				} else {
					result=OHB();
				}
			}
			return result;
		}

		public EVD PY(Guid interfaceGuid, Int32 interfaceClass, Int32 interfaceSubclass, Int32 interfaceProtocol) {
			var result=TOB.I;
			if(OY(node, interfaceGuid, interfaceClass, interfaceSubclass, interfaceProtocol)) {
				result=node;
			} else {
				node.NC.AB();
				result=node.NC.I(interfaceGuid, interfaceClass, interfaceSubclass, interfaceProtocol, true);
			}
			return result;
		}

		public Boolean QY() {
			return QY(KU);
		}

		/// <summary>
		/// Searches children by GUID alone, without an NC.AB call first, when NHB yields a GUID and
		/// LQB.I(guid, Guid.Empty) holds. For connection type 1, a failed search retries with
		/// CXD.IB.
		/// </summary>
		public EVD OHB() {
			Guid interfaceGuid;
			var result=TOB.I;
			if(NHB(out interfaceGuid) && LQB.I(interfaceGuid, Guid.Empty)) {
				result=node.NC.I(interfaceGuid, true);
				if(null==result) {
					if((TUD)1==KU) {
						result=node.NC.I(CXD.IB, true);
					}
				}
			}

			return result;
		}

		public ulong UY {
			get {
				return customValue;
			}
			set {
				customValue=value;
			}
		}

		/// <summary>
		/// Returns the interface node's status when PY finds one. If none is found but NY maps the
		/// connection type, it reports DEVICE_NODE_ERROR, which JNB polls on after an install. Only
		/// unmapped types fall back to the main node's GC.
		/// </summary>
		public ZALRELIN.Device.DeviceNodeStatus RY {
			get {
				var interfaceNode=PY();
				if(null!=interfaceNode) {
					return interfaceNode.GC;
				}

				Guid interfaceGuid;
				Int32 interfaceClass, interfaceSubclass, interfaceProtocol;
				if(NY(out interfaceGuid, out interfaceClass, out interfaceSubclass, out interfaceProtocol)) {
					return ZALRELIN.Device.DeviceNodeStatus.DEVICE_NODE_ERROR;
				}

				return node.GC;
			}
		}

		public Boolean SY {
			get {
				return driverInfoApplied;
			}
		}

		public ZALRELIN.Device.DeviceDriverInstallState VY {
			get {
				return installState;
			}
			set {
				installState=value;
			}
		}

		/// <summary>
		/// The explicit LVD member and the public KBB both return the same node, typed as EVD and
		/// ENB respectively.
		/// </summary>
		EVD LVD.KBB {
			get {
				return node;
			}
		}

		public ENB KBB {
			get {
				return node;
			}
		}

		private ENB node;
		private ZALRELIN.Device.DeviceDriverInstallState installState;
		/// <summary>
		/// Set by ApplyDriverInfo once it writes a description or alternate name; VX stops calling
		/// it after that, and SY exposes it.
		/// </summary>
		private Boolean driverInfoApplied;
		private Boolean initialized;
		private ulong customValue;
	}
}
