/*
 * Keeps four doubles of a native audio filter in a local cache and writes them back together. The
 * first access to any of them reads all four from the native object. Each setter then changes one
 * cached value and, when it differs, sends all four in a single call.
 */
namespace A
{
	public class RAN : AudioFilter
	{
		protected double m_Left;
		
		protected double m_Top;
		
		protected double m_Right;
		
		protected double m_Bottom;
		
		protected bool CroppingRectangleInitialized;
		
		public RAN(IAudioStreamSource _FilterGraph) : 
				base(_FilterGraph, A.ZWM.IB, A.ZWM.CD)
		{
		}
		
		public A.IAudioFader Properties
		{
			get
			{
				return A.QHN.I(this.ComObject);
			}
		}
		
		protected void Initialize()
		{
			if ((this.CroppingRectangleInitialized == false))
			{
				A.IAudioFader properties = this.Properties;
				// The flag is set whatever hr reports, so the out values received here become the
				// cache.
				int hr = properties.GetFadeInOutTime(out this.m_Left, out this.m_Top, out this.m_Right, out this.m_Bottom);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
				this.CroppingRectangleInitialized = true;
			}
		}
		
		protected void Commit()
		{
			A.IAudioFader properties = this.Properties;
			int hr = properties.SetFadeInOutTime(this.m_Left, this.m_Top, this.m_Right, this.m_Bottom);
			System.Runtime.InteropServices.Marshal.ReleaseComObject(properties);
		}
		
		public double Left
		{
			get
			{
				this.Initialize();
				return this.m_Left;
			}
			set
			{
				// Reading first ensures the other three cached values came from the native object
				// before Commit sends all four back.
				this.Initialize();
				if ((value != this.m_Left))
				{
					this.m_Left = value;
					this.Commit();
				}
			}
		}
		
		public double Top
		{
			get
			{
				this.Initialize();
				return this.m_Top;
			}
			set
			{
				this.Initialize();
				if ((value != this.m_Top))
				{
					this.m_Top = value;
					this.Commit();
				}
			}
		}
		
		public double Right
		{
			get
			{
				this.Initialize();
				return this.m_Right;
			}
			set
			{
				this.Initialize();
				if ((value != this.m_Right))
				{
					this.m_Right = value;
					this.Commit();
				}
			}
		}
		
		public double Bottom
		{
			get
			{
				this.Initialize();
				return this.m_Bottom;
			}
			set
			{
				this.Initialize();
				if ((value != this.m_Bottom))
				{
					this.m_Bottom = value;
					this.Commit();
				}
			}
		}
	}
}
