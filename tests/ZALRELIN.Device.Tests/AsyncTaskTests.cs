using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Xunit;

namespace ZALRELIN.Device.Tests
{
    public class AsyncTaskTests
    {
        private const int Timeout = 5000;

        private class WorkTask : AsyncTask
        {
            private readonly Func<WorkTask, bool> work;

            public WorkTask(Func<WorkTask, bool> work, SyncCompletedHandler completed)
                : base(completed, null)
            {
                this.work = work;
            }

            protected override bool OnWork(object workUserState)
            {
                return work(this);
            }

            public void Progress(double percent)
            {
                OnProgress(percent);
            }

            public void Fail(int errorCode, string errorText)
            {
                ErrorCode = errorCode;
                ErrorText = errorText;
            }

            public void SetResult(object result)
            {
                Result = result;
            }
        }

        [Fact]
        public void CompletedFiresOnceWithTheResultEvenWhenTheWorkCompletesEarly()
        {
            List<SyncCompletedEventArgs> completions = new List<SyncCompletedEventArgs>();
            WorkTask task = new WorkTask(t =>
            {
                t.SetResult("answer");
                t.FireCompleted(true);
                return true;
            }, (sender, e) => completions.Add(e));

            task.Start();

            Assert.True(task.WaitDone(Timeout));
            Thread.Sleep(100);
            SyncCompletedEventArgs args = Assert.Single(completions);
            Assert.True(args.IsSuccessCompleted);
            Assert.Equal("answer", args.SyncResult);
        }

        [Fact]
        public void CancellingTheParentCancelsTheRunningChildAndFailsBoth()
        {
            WorkTask child = new WorkTask(t =>
            {
                while (t.CanContinue)
                    t.Sleep(10);
                return true;
            }, null);
            List<SyncCompletedEventArgs> completions = new List<SyncCompletedEventArgs>();
            WorkTask parent = new WorkTask(t => t.ExecuteTask(child), (sender, e) => completions.Add(e));

            parent.Start();
            Thread.Sleep(100);
            parent.Cancel();

            Assert.False(parent.WaitDone(Timeout));
            Assert.False(child.WaitDone(Timeout));
            Assert.True(child.IsCancelled);
            Assert.True(Assert.Single(completions).Cancelled);
        }

        [Fact]
        public void AFailingChildFailsTheParentWithItsError()
        {
            WorkTask child = new WorkTask(t =>
            {
                t.Fail(7, "disk full");
                return false;
            }, null);
            SyncCompletedEventArgs args = null;
            WorkTask parent = new WorkTask(t => t.ExecuteTask(child, 0.5), (sender, e) => args = e);

            parent.Start();

            Assert.False(parent.WaitDone(Timeout));
            Assert.False(args.IsSuccessCompleted);
            Assert.Equal(7, args.ErrorCode);
            Assert.Equal("disk full", args.ErrorText);
        }

        [Fact]
        public void ChildProgressFillsItsWeightOfTheParent()
        {
            Func<WorkTask, bool> halfThenDone = t =>
            {
                t.Progress(50);
                return true;
            };
            WorkTask parent = new WorkTask(t => t.ExecuteTask(new WorkTask(halfThenDone, null), 0.25)
                && t.ExecuteTask(new WorkTask(halfThenDone, null), 0.75), null);
            List<double> percents = new List<double>();
            parent.ProgressChanged += (sender, e) => percents.Add(((CancelableProgressChangedEventArgs)e).HiProgressPercentage);

            parent.Start();

            Assert.True(parent.WaitDone(Timeout));
            Assert.Equal(new double[] { 12.5, 25, 62.5, 100 }, percents);
            Assert.Equal(0, parent.RemainWeight);
        }

        [Fact]
        public void StepsOfTheTaskAndOfItsChildrenReachItsStepChanged()
        {
            WorkTask child = new WorkTask(t =>
            {
                t.OnStepChanging("Checking", TaskStep.Checking);
                return true;
            }, null);
            WorkTask parent = new WorkTask(t => t.ExecuteTask(child, "Install", TaskStep.InstallDriver, 1), null);
            List<IAsyncTaskStepEventArgs> steps = new List<IAsyncTaskStepEventArgs>();
            parent.StepChanged += (sender, e) => steps.Add(e);

            parent.Start();

            Assert.True(parent.WaitDone(Timeout));
            Assert.Equal(2, steps.Count);
            Assert.Equal("Install", steps[0].Name);
            Assert.Equal(TaskStep.InstallDriver, steps[0].Step);
            Assert.Equal("Checking", steps[1].Name);
            Assert.Equal(TaskStep.Checking, steps[1].Step);
        }

        [Fact]
        public void SingleSchedulerRunsItsTasksOneAtATimeOnceStarted()
        {
            SingleAsyncTaskScheduler scheduler = new SingleAsyncTaskScheduler();
            int running = 0;
            int overlaps = 0;
            Func<WorkTask, bool> work = t =>
            {
                if (Interlocked.Increment(ref running) > 1)
                    Interlocked.Increment(ref overlaps);
                Thread.Sleep(100);
                Interlocked.Decrement(ref running);
                return true;
            };
            WorkTask first = new WorkTask(work, null);
            WorkTask second = new WorkTask(work, null);
            Assert.True(scheduler.Add(first));
            Assert.True(scheduler.Add(second));

            Thread.Sleep(100);
            Assert.False(first.IsStarted);
            first.Start();
            second.Start();

            Assert.True(second.WaitDone(Timeout));
            Assert.True(first.IsSuccessCompleted);
            Assert.Equal(0, overlaps);
            Assert.True(scheduler.WaitDone(Timeout));
        }
    }
}
