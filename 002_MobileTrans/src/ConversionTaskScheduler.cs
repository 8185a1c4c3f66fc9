/*
 * Limits how many conversion tasks run at the same time. A conversion task that asks to be
 * scheduled starts only while fewer conversion items than the limit are Running. When a task
 * finishes, a task changes state or the limit changes, the scheduler walks the manager's tasks and
 * starts Waiting conversion items until the limit is reached again. The running count is
 * recomputed from TaskManager.Tasks on every check rather than kept as a counter.
 */
using System;
using System.Collections.Generic;

namespace MobileTrans
{
	/// <summary>
	/// 转换任务调度
	/// </summary>
	public class ConversionTaskScheduler : TaskScheduler
	{
		/// <summary>
		/// The limit that AllowSchedule compares against; the constructor replaces this default of
		/// 1 with the configured value.
		/// </summary>
		private int maxParallelCount = 1;

		/// <summary>
		/// 转换任务调度
		/// </summary>
		public static readonly ConversionTaskScheduler Instance = new ConversionTaskScheduler();

		/// <summary>
		/// 初始化
		/// </summary>
		public ConversionTaskScheduler()
		{
            maxParallelCount = ZALRELIN.Configuration.ZalrelinConfig.AppConfig.Converter.MaxSimultaneousTasks;
		}
		
		/// <summary>
		/// 获取或设置同时进行的转换任务数量.默认为1.
		/// </summary>
		public int MaxParallelTaskCount
		{
			get
			{
				return maxParallelCount;
			}
			set
			{
				if(value != maxParallelCount)
				{
					int oldValue = maxParallelCount;
					maxParallelCount = value;
					// Only a raise triggers a rescheduling pass; a lower limit leaves running
					// items alone and only blocks new starts until the count falls below it.
					if(value > oldValue)
					{
						if(this.TaskManager != null)
							this.TaskManager.DoSchedule(null, TaskScheduleReason.SchedulePolicyChange);
					}
				}
			}
		}
		
		/// <summary>
		/// 获取当前转换任务项数量.
		/// </summary>
		public int WorkingConversionTaskCount
		{
			get
			{
				return this.GetWorkingConversionTaskCount();
			}
		}
		
		/// <summary>
		/// 获取当前转换任务项数量.
		/// </summary>
		/// <returns>转换任务项数量</returns>
		public int GetWorkingConversionTaskCount()
		{
			int count = 0;
			if(this.TaskManager != null)
			{
				TaskCollection tasks = this.TaskManager.Tasks;
				count = tasks.CountThat(item => item is ConversionTaskItem && item.State == TaskState.Running);
			}
			return count;
		}
		
		private bool AllowSchedule()
		{
			int workingTaskCount = this.GetWorkingConversionTaskCount();
			return workingTaskCount < maxParallelCount;
		}	
        
		/// <summary>
		/// 任务调度
		/// </summary>
		/// <param name="e">任务调度事件参数</param>
		protected override void OnSchedule(TaskScheduleEventArgs e)
		{
			switch(e.Reason)
			{
			case	TaskScheduleReason.TaskRequest:
						if(e.TaskItem is ConversionTaskItem)
						{
							if(this.AllowSchedule())
							{
								e.TaskItem.DoScheduleStart();
							}
							// Marked handled even when the limit is reached, so the item stays
							// Waiting until a later finish or state-change pass starts it.
							e.Handled = true;
						}
						break;
			case	TaskScheduleReason.TaskFinish:	
			case	TaskScheduleReason.TaskStateChange:
			case	TaskScheduleReason.SchedulePolicyChange:
						if(this.AllowSchedule())
						{
		                    // Walks a copy and rechecks the limit after each start, because
		                    // DoScheduleStart turns a Waiting item Running at once; e.g. limit 2
		                    // with 1 running: the first Waiting item starts, the count becomes 2
		                    // and the loop stops. The item that raised the event is skipped.
		                    TaskItem [] tasks = this.TaskManager.Tasks.CopyTo();
							foreach(TaskItem ti in tasks)
							{
								ConversionTaskItem cti = ti as ConversionTaskItem;
								if(cti != null && cti != e.TaskItem && cti.State == TaskState.Waiting && AllowSchedule())
								{
									cti.DoScheduleStart();
									if(!AllowSchedule())
										break;
								}
							}
						}
						break;
			}
		}
	}

}
