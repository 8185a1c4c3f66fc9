using System;

namespace ZALRELIN.Device.Base
{
	/// <summary>
	/// 数据库事项
	/// </summary>
	public class BaseReminderRecord : DataRecord
	{
        /// <summary>
        /// When read through ReminderDB this is the CalendarItem ROWID, and deletion matches on it.
        /// </summary>
        public int id;

        /// <summary>
        /// 事项标题
        /// </summary>
        public string title;

        /// <summary>
        /// 备注
        /// </summary>
        public string description;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime creationtime;

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime modifiedtime;

        /// <summary>
        /// 事项开始时间
        /// </summary>
        public DateTime starttime;

        /// <summary>
        /// 事项结束时间
        /// </summary>
        public DateTime endtime;

        /// <summary>
        /// 到期时间 date
        /// </summary>
        public DateTime duetime;

        /// <summary>
        /// 重复
        /// </summary>
        public ReminderRepeatType repeat;

        /// <summary>
        /// 重复周期 interval
        /// </summary>
        public int repeatinterval;

        /// <summary>
        /// 重复次数
        /// </summary>
        public int repeatcount;
        
        /// <summary>
        /// 指定的重复日期 days
        /// </summary>
        public int[] repeatdays;
        /// <summary>
        /// Set only from a day code that has a week prefix, such as "-1FR". When several appear,
        /// the last one wins.
        /// </summary>
        public ReminderRepeatWeekOfMonth repeatweekofmonth;
        /// <summary>
        /// Can hold (DayOfWeek)(-1) when the characters after the week prefix are not a day code.
        /// </summary>
        public DayOfWeek repeatweekday;

        /// <summary>
        /// 重复截止日期
        /// </summary>
        public DateTime endrepeattime;

        /// <summary>
        /// 优先级
        /// </summary>
        public ReminderPriorityLevel priority;

        /// <summary>
        /// 所属列表 list
        /// </summary>
        public string list;

        /// <summary>
        /// 提醒地点
        /// </summary>
        public string locationtitle;

        /// <summary>
        /// 提醒地点详细地址
        /// </summary>
        public string location;
	}
}
