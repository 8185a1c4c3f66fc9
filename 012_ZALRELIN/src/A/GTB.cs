/*
 * Tracks one item value in three slots: the accepted value, the current value and a pending edit,
 * with BT reading the most recent one. FAB derives the item's state from those slots and from
 * whether the item belongs to a container. XZ starts an edit on a clone, YZ commits it and ZZ
 * drops it. AU accepts the current value, AAB rolls back to the accepted one, and GF marks the
 * item for deletion. Each transition calls SZ before the change and OL after it, and when the item
 * is attached it also reports to the container.
 */
using System;

namespace A
{
	public abstract class GTB<T0> : IDeviceItem where T0 : class, ICloneable, new()
	{
		protected GWH Container;

		private T0 OldWorking;

		private T0 NewWorking;

		private T0 PendingWorking;

		public virtual T0 BT
		{
			get
			{
				// A pending edit hides the current value; the setter replaces the pending value
				// instead if one exists.
				if (PendingWorking != null)
				{
					return PendingWorking;
				}
				if (NewWorking != null)
				{
					return NewWorking;
				}
				if (OldWorking != null)
				{
					return OldWorking;
				}
				return null;
			}
			set
			{
				if (PendingWorking != null)
				{
					PendingWorking = value;
				}
				else
				{
					NewWorking = value;
				}
			}
		}

		object IDeviceItem.BT => BT;

		object IDeviceItem.JGB => JGB;

		public T0 JGB
		{
			get
			{
				if (OldWorking == null)
				{
					throw new InvalidOperationException(TWB.I(21782));
				}
				return OldWorking;
			}
		}

		public T0 Current
		{
			get
			{
				if (NewWorking == null)
				{
					throw new InvalidOperationException(TWB.I(21811));
				}
				return NewWorking;
			}
		}

		public IWH FAB
		{
			get
			{
				if (Container == null)
				{
					return IWH.I;
				}
				if (OldWorking == NewWorking)
				{
					if (OldWorking == null)
					{
						return IWH.I;
					}
					return IWH.ABI;
				}
				if (OldWorking == null)
				{
					return IWH.ZD;
				}
				if (NewWorking == null)
				{
					return IWH.BBI;
				}
				return IWH.CBI;
			}
		}

		public bool Exists
		{
			get
			{
				IWH fAB = FAB;
				return fAB == IWH.ZD || fAB == IWH.CBI || fAB == IWH.ABI;
			}
		}

		public bool OHB
		{
			get
			{
				return OldWorking != NewWorking;
			}
		}

		public bool CAB => (FAB & (IWH.ZD | IWH.BBI | IWH.CBI)) != 0;

		public GTB()
		{
			// A new item has only a current value, so once attached FAB reports ZD until the item
			// is accepted.
			NewWorking = Activator.CreateInstance<T0>();
		}

		public GTB(T0 I)
		{
			if (I == null)
			{
				I = Activator.CreateInstance<T0>();
			}
			NewWorking = I;
		}

		public void VZ(GWH I)
		{
			Container = I;
		}

		public void WZ()
		{
			PendingWorking = null;
			OldWorking = null;
			Container = null;
		}

		public void XZ()
		{
			if (PendingWorking == null && FAB != IWH.ZD)
			{
				// Cloning keeps edits to the pending value off the current one until YZ commits
				// them.
				PendingWorking = CloneValue(NewWorking);
			}
		}

		public void YZ()
		{
			if (NewWorking != null && PendingWorking != null)
			{
				if (Container != null)
				{
					SZ(JWH.OBI);
					Container.OZ(this, JWH.OBI);
					NewWorking = PendingWorking;
					PendingWorking = null;
					Container.PZ(this, JWH.OBI);
					OL(JWH.OBI);
				}
				else
				{
					SZ(JWH.OBI);
					NewWorking = PendingWorking;
					PendingWorking = null;
					OL(JWH.OBI);
				}
			}
		}

		public void ZZ()
		{
			PendingWorking = null;
		}

		public virtual void AU()
		{
			YZ();
			if (NewWorking != OldWorking)
			{
				if (Container != null)
				{
					// The state is read before the slots change, so QZ and RZ receive the state
					// from before acceptance.
					IWH fAB = FAB;
					SZ(JWH.GBI);
					Container.OZ(this, JWH.GBI);
					if (fAB == IWH.BBI)
					{
						// For BBI the current slot is null. Keeping the accepted value in the
						// pending slot lets BT still return it after the other slots are cleared
						// and FAB falls back to I.
						PendingWorking = ((NewWorking != null) ? NewWorking : OldWorking);
					}
					OldWorking = NewWorking;
					Container.PZ(this, JWH.GBI);
					OL(JWH.GBI);
					Container.QZ(this, fAB);
					if (fAB == IWH.BBI)
					{
						NewWorking = null;
						Container.ListRemove(this);
					}
					Container.RZ(this, fAB);
				}
				else
				{
					IWH fAB2 = FAB;
					SZ(JWH.GBI);
					if (fAB2 == IWH.BBI)
					{
						PendingWorking = ((NewWorking != null) ? NewWorking : OldWorking);
					}
					OldWorking = NewWorking;
					OL(JWH.GBI);
					if (fAB2 == IWH.BBI)
					{
						NewWorking = null;
					}
				}
			}
		}

		private T0 CloneValue(T0 I)
		{
			return (T0)I?.Clone();
		}

		public void AAB()
		{
			ZZ();
			if (NewWorking != OldWorking)
			{
				if (Container != null)
				{
					IWH fAB = FAB;
					SZ(JWH.DBI);
					Container.OZ(this, JWH.DBI);
					if (OldWorking != null)
					{
						NewWorking = OldWorking;
					}
					Container.PZ(this, JWH.DBI);
					OL(JWH.DBI);
					// An item that was added but never accepted has no value to restore, so
					// rollback clears it and removes it from the container.
					if (fAB == IWH.ZD)
					{
						NewWorking = null;
						Container.ListRemove(this);
					}
				}
				else
				{
					IWH fAB2 = FAB;
					SZ(JWH.DBI);
					if (OldWorking != null)
					{
						NewWorking = OldWorking;
					}
					OL(JWH.DBI);
					if (fAB2 == IWH.ZD)
					{
						NewWorking = null;
					}
				}
			}
		}

		public void GF()
		{
			if (NewWorking != null)
			{
				if (Container != null)
				{
					IWH fAB = FAB;
					SZ(JWH.CBI);
					Container.OZ(this, JWH.CBI);
					OldWorking = NewWorking;
					NewWorking = null;
					Container.PZ(this, JWH.CBI);
					OL(JWH.CBI);
					if (fAB == IWH.ZD)
					{
						// For ZD nothing was accepted before, so the value moves to the pending
						// slot and the other slots end null, which FAB reads as I.
						PendingWorking = OldWorking;
						OldWorking = null;
						Container.ListRemove(this);
					}
				}
				else
				{
					IWH fAB2 = FAB;
					SZ(JWH.CBI);
					OldWorking = NewWorking;
					NewWorking = null;
					OL(JWH.CBI);
					if (fAB2 == IWH.ZD)
					{
						PendingWorking = OldWorking;
						OldWorking = null;
					}
				}
			}
		}

		public void NHB()
		{
			// Valid only from ABI; clearing the accepted value makes the item read as ZD.
			if (FAB != IWH.ABI)
			{
				throw new InvalidOperationException(TWB.I(21703));
			}
			SZ(JWH.EBI);
			if (Container != null)
			{
				Container.OZ(this, JWH.EBI);
			}
			OldWorking = null;
			if (Container != null)
			{
				Container.PZ(this, JWH.EBI);
			}
			OL(JWH.EBI);
		}

		public void BAB()
		{
			if (FAB != IWH.ZD)
			{
				if (FAB != IWH.ABI)
				{
					throw new InvalidOperationException(TWB.I(21703));
				}
				SZ(JWH.OBI);
				if (Container != null)
				{
					Container.OZ(this, JWH.OBI);
				}
				// Gives the current slot its own clone, so the accepted and current values differ
				// by reference and FAB becomes CBI; an item already in ZD is left unchanged.
				NewWorking = CloneValue(OldWorking);
				if (Container != null)
				{
					Container.PZ(this, JWH.OBI);
				}
				OL(JWH.OBI);
			}
		}

		protected virtual void SZ(JWH I)
		{
		}

		protected virtual void OL(JWH I)
		{
		}
	}
}
