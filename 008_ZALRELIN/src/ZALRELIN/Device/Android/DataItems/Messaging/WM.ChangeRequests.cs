/*
 * Turns a message's pending change into a server request and handles the replies. GZ picks add,
 * update or remove from BU. CreateUpdateRequest wraps the node from UM.EB in a set-type IQPacket,
 * and LB hands the result to this.I.GZ.GZ. Add and remove replies both call HZ on the thread list.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System;

	using E = ZALRELIN.Device.Android.Protocols.Packets.MediaAction;
	using S = ZALRELIN.Device.Android.Protocols.Packets.SmsResponse;
	using Q = ZALRELIN.Device.Android.Protocols.Packets.SmsUpdateQuery;
	using Z3 = ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler;

	partial class WM
	{
		public MMK LB(DKK I, object Z)
		{
			WJ _caller = GZ(I, Z);
			if (_caller != null)
			{
				this.I.GZ.GZ(_caller);
				return _caller;
			}
			return null;
		}

		public WJ GZ(DKK I, object Z)
		{
			switch (base.BU)
			{
				case YVD.Added:
					return CreateUpdateRequest(E.add, new Z3(OnAddResponse), I, Z);
				case YVD.Modified:
					return CreateUpdateRequest(E.update, new Z3(OnUpdateResponse), I, Z);
				case YVD.Removed:
					// A removed message with WC 0 is finished locally: YQ runs, the caller gets a
					// SUCCESS Delete result, and no request is returned.
					if (this.WC != 0)
						return CreateUpdateRequest(E.remove, new Z3(OnRemoveResponse), I, Z);
					else
					{
						YQ();
						if (I != null)
							I(this, new EKK(Z, this, AKK.SUCCESS, 0, string.Empty, FKK.Delete));
					}
					break;
				case YVD.Detached:
					// A detached message is removed on the server only if it has a nonzero id and
					// this.I.GZ.GZ is set, and that request has no response handler.
					if (this.WC != 0 && this.I.GZ.GZ)
						return CreateUpdateRequest(E.remove, null, I, Z);
					break;
			}
			return null;
		}

		private WJ CreateUpdateRequest(E I, Z3 Z, DKK AB, object BB)
		{
			var _request = new ZALRELIN.Device.Android.Protocols.Packets.IQPacket(ZALRELIN.Device.Android.Protocols.Packets.IQPacketType.set,
				new Q(I, this.AQ.EB(base.BU, this))
			);
			return new YJ(this, _request, Z, AB, BB);
		}

		private void OnAddResponse(object I, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs Z)
		{
			if (Z.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response)
			{
				this.I.GZ.ET.HZ();
				S _hr = Z.GetResponse<S>();
				if (_hr.items == null)
					return;
				foreach (var item in _hr.items)
				{
					// Only reply items with a nonzero oldid are applied, and each one sets WC to
					// the id the server returned.
					if (item.oldid == 0)
						continue;
					WC = item.id;  // new id
					if (item.parts != null && item.parts.Length > 0)
					{
						if (GT != null)
						{
							// Part ids are copied by index only when the reply has exactly one
							// part more than GT. For example, two local parts need a three-part
							// reply, and the final reply part is ignored.
							if (GT.Count == (item.parts.Length - 1))
							{
								for (int i = 0; i < item.parts.Length; i++)
								{
									if (i < GT.Count)
									{
										AndroidSmsPart _mmsPart = GT[i] as AndroidSmsPart;
										_mmsPart.WC = item.parts[i].id;
										_mmsPart.YQ();
									}
								}
							}
						}
					}
					YQ();
				}
			}
		}

		private void OnUpdateResponse(object I, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs Z)
		{
		}

		private void OnRemoveResponse(object I, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs Z)
		{
			this.I.GZ.ET.HZ();
		}
	}
}
