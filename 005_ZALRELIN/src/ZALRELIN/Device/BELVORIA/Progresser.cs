/*
 * Splits one operation into a fixed number of steps and maps each step's local 0–100 percent onto
 * a wrapped IProgress. The wrapped progress also supplies cancellation, error text, result and the
 * lock. Callers report progress within a step through OnProgress and advance with PerformStep or
 * FireComplete. The wrapped progress is completed once, either when the last step is reached or
 * when FinalComplete is called.
 */
using System;

namespace ZALRELIN.Device.BELVORIA
{
	internal class StepsProgress : IProgress, ITaskProgresser
	{
		private IProgress progress;
		private int stepCount;
		protected int currentStep;
		private bool complete;
		private int oldPercent;
		private int progressPercentage;

		public StepsProgress(IProgress progress, int stepCount)
		{
			this.progress = progress;
			this.stepCount = stepCount;
			currentStep = 0;
		}

		public void OnProgress(int percent)
		{
			// Integer math: with 3 steps, stepPercent is 33, and step 1 at 50% gives 33 + 16 = 49.
			// After all 3 steps the forwarded value is 99, while ProgressPercentage reads 100 once
			// completed.
			int stepPercent = 100 / stepCount;
			int currentPercent = stepPercent * currentStep + 
				(stepPercent * percent / 100);
			currentPercent = Math.Min(100, currentPercent);
			// Values never move backwards, and unchanged values are not forwarded.
			if (oldPercent > currentPercent)
				currentPercent = oldPercent;
			if (oldPercent != currentPercent)
			{
				oldPercent = currentPercent;
				this.progressPercentage = currentPercent;
				progress.OnProgress(currentPercent);
			}
		}

		public bool UserAbort
		{
			get { return progress.UserAbort; }
		}

		public void FireComplete()
		{
			// Counts as one step, not as completion of the whole; the wrapped progress completes
			// only on the last step.
			PerformStep();
		}

		public void FinalComplete()
		{
			if (!complete)
			{
				progress.FireComplete();
				complete = true;
			}
		}

		public virtual void PerformStep()
		{
			currentStep++;
			OnProgress(0);
			if (currentStep >= stepCount && !complete)
			{
				progress.FireComplete();
				complete = true;
			}
		}

		public void PerformProgressCompleted()
		{
			// Runs through every remaining step, so the wrapped progress completes here unless it
			// already has.
			while (currentStep < stepCount)
			{
				PerformStep();
			}
		}

		public int CurrentStep
		{
            get { return currentStep; }
            protected set { currentStep = value; }
		}

		public string ErrorText
		{
			get { return progress.ErrorText; }
			set { progress.ErrorText = value; }
		}

		public int ErrorCode
		{
			get { return progress.ErrorCode; }
			set { progress.ErrorCode = value; }
		}

		public SyncResult SyncResult
		{
			get { return progress.SyncResult; }
			set { progress.SyncResult = value; }
		}


		public object SyncRoot
		{
			get { return progress.SyncRoot; }
		}

		public bool Completed
		{
			get { return this.complete; }
            protected set { this.complete = value; }
		}

        public int ProgressPercentage
        {
            get 
            {
				if (this.Completed)
					return 100;
				return this.progressPercentage;
            }
        }
    }

	/// <summary>
	/// Keeps its own copies of the wrapped progress and step count, and advances through the
	/// protected CurrentStep and Completed setters; this gives the same sequence as the base
	/// PerformStep.
	/// </summary>
	internal class StepsNewProgress : StepsProgress
	{
		private IProgress progress;
		private int stepCount;

		public StepsNewProgress(IProgress progress, int stepCount)
			: base(progress, stepCount)
		{
			this.progress = progress;
			this.stepCount = stepCount;
		}

		public override void PerformStep()
		{
			this.CurrentStep++;
			base.OnProgress(0);
			if (this.CurrentStep >= stepCount && !this.Completed)
			{
				progress.FireComplete();
				this.Completed = true;
			}
		}

	}
}
