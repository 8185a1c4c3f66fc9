using System;

namespace A
{
    /// <summary>
    /// A calendar event built from one database row; fl points back to that row.
    /// </summary>
    public class NAC : HTB
    {
        public string I;

	    public int et;

	    public string Z;

	    public string AB;

	    public int eu;

	    public string BB;

	    public int ev;

	    public string CB;

	    public string DB;

	    public string EB;

	    public string FB;

	    public DateTime ew;

	    public DateTime ex;

	    public int ey;

	    public string GB;

	    public ZALRELIN.Device.CalendarEventStatus ez;

	    public bool fa;

	    public ZALRELIN.Device.CalendarEventVisibility fb;

	    public TimeSpan fc;

	    public bool fd;

	    public bool fe;

	    public int ff;

	    public BB10ReminderItem[] fg;

	    public BB10EventAttendeeItem[] fh;

	    public ZALRELIN.Device.CalendarEventRepeatType fi;

	    public DateTime fj;

	    public int fk;

	    public IAC.HAC fl;

	    public int fm;

	    public DateTime fn;

        public override string ToString()
		{
			return string.Format(LFC.I(4926), new object[]
			{
				this.et,
				this.eu,
				this.Z,
				this.EB,
				this.GB
			});
		}
    }
}
