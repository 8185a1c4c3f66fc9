using MobileTrans;
using Xunit;

namespace Tests.Part002
{
	public class TaskManagerTests
	{
		class Job : TaskItem
		{
			public int Runs;

			public Job () : base ("job", "Test")
			{
			}

			protected override void OnWork (object args)
			{
				Runs++;
			}
		}

		/// <summary>A task that no scheduler takes (only conversions have one) is started by the manager itself.</summary>
		[Fact]
		public void ARequestedTaskThatNoSchedulerTakesStarts ()
		{
			Job job = new Job ();
			TaskManager.Instance.Tasks.Add (job);
			try {
				job.Start (TaskExecuteMode.Synchronous, null);
				Assert.Equal (1, job.Runs);
			} finally {
				TaskManager.Instance.Tasks.Remove (job);
			}
		}
	}
}
