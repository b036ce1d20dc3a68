/*
 * Tests the deployment controller: the stages of a step run in parallel, a failing stage stops
 * later steps, and undo runs the recorded undo actions in reverse order. Stage wraps a delegate as
 * a deployment stage, and Recipe adds each array of stages as one step. Record makes a stage that
 * logs its name in Calls and pushes an undo action onto the stack it receives. Deploy blocks until
 * the DeploymentDone notification arrives, then returns its success flag and reasons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Core.Shared.Interfaces.Deployment;
using Core.Shared.Interfaces.Dispose;
using Core.Shared.Interfaces.Generics;
using Core.Shared.Utilities.Deployment;
using Core.Shared.Utilities.Dispatchers;
using Core.Shared.Utilities.Dispose;
using Xunit;

namespace Core.Shared.Tests
{
    public class DeploymentTests : IDisposable
    {
        private sealed class Stage : DeploymentStage
        {
            private Func<IDisposeStack, Result> Body { get; }

            public Stage(Func<IDisposeStack, Result> body)
            {
                Body = body;
            }

            public override Result Deploy(DeploymentModel deploymentModel, IDisposeStack disposeStack)
            {
                return Body(disposeStack);
            }
        }

        private sealed class Recipe : DeploymentRecipe
        {
            public Recipe(params DeploymentStage[][] steps)
            {
                foreach (var stages in steps)
                {
                    AddStep(stages);
                }
            }
        }

        /// <summary>
        /// A single stack owns the dispatcher, the controller and every notification subscription,
        /// and Dispose tears them all down at the end of the test.
        /// </summary>
        private DisposeStack DisposeStack { get; } = new DisposeStack();

        private List<string> Calls { get; } = new List<string>();

        public void Dispose()
        {
            DisposeStack.Dispose();
        }

        private Stage Record(string name, Result result = null)
        {
            return new Stage(disposeStack =>
            {
                // Stages of one step may run on several threads at once, so adds to the shared
                // list are locked.
                lock (Calls)
                {
                    Calls.Add(name);
                }

                // The undo entry goes on the stack the controller passes in, which is how
                // UndoDeploy later reaches it.
                disposeStack.Push(new DisposableAction(() => Calls.Add("undo " + name)));

                // A null result means the stage succeeds.
                return result ?? Result.OK();
            });
        }

        private IDeploymentController Create(ushort numberOfDeploymentThreads = 4)
        {
            // The final true disallows Invoke on this dispatcher, so work reaches it only by
            // posting.
            var dispatcher = new Dispatcher(DisposeStack, "Notifications", "Notifications", ApartmentState.MTA, false, true);
            // The dispatcher is the only part given to the model; these stages ignore the model.
            var deploymentModel = new DeploymentModel(null, null, null, dispatcher, null, null);

            return new DeploymentController(DisposeStack, dispatcher, deploymentModel, numberOfDeploymentThreads);
        }

        private (bool, IEnumerable<string>) Deploy(IDeploymentController controller, DeploymentRecipe recipe)
        {
            var done = new ManualResetEventSlim();
            (bool, IEnumerable<string>) result = default;
            // The handler fills result before setting done, and the caller reads result only after
            // Wait returns.
            controller.Notifications.DeploymentDone.Associate(DisposeStack, x =>
            {
                result = x;
                done.Set();
            });

            controller.Deploy(recipe);

            // The five-second wait fails the test instead of hanging it if DeploymentDone never
            // comes.
            Assert.True(done.Wait(5000));
            return result;
        }

        [Fact]
        public void Deploy_WhenEveryStageSucceeds_IsDoneWithoutReasonsAfterRunningThemAll()
        {
            var result = Deploy(Create(), new Recipe(new[] { Record("a"), Record("b") }, new[] { Record("c") }));

            Assert.True(result.Item1);
            Assert.Empty(result.Item2);
            // Calls is sorted before comparing because the stages of one step may finish in any
            // order.
            Assert.Equal(new[] { "a", "b", "c" }, Calls.OrderBy(x => x));
        }

        [Fact]
        public void Deploy_WhenAStageFails_GivesItsReasonAndStartsNoLaterStep()
        {
            // "passing" shares a step with the failing stage and may run, but the later step must
            // not start. Only the failing stage's reason is reported.
            var result = Deploy(Create(), new Recipe(new[] { Record("failing", Result.Failed("x")), Record("passing") }, new[] { Record("later") }));

            Assert.False(result.Item1);
            Assert.Equal(new[] { "x" }, result.Item2);
            Assert.DoesNotContain("later", Calls);
        }

        [Fact]
        public void Deploy_RunsTheStagesOfAStepOnAtMostTheGivenNumberOfThreads()
        {
            var running = 0;
            var maximum = 0;
            // Eight 50 ms stages in a single step run on two threads. running counts the stages in
            // progress and maximum keeps its peak; maximum is updated under a lock because reading
            // Math.Max and assigning the result are two separate steps.
            var stages = new DeploymentStage[8];
            for (var i = 0; i < stages.Length; i++)
            {
                stages[i] = new Stage(_ =>
                {
                    var now = Interlocked.Increment(ref running);
                    lock (stages)
                    {
                        maximum = Math.Max(maximum, now);
                    }

                    Thread.Sleep(50);
                    Interlocked.Decrement(ref running);
                    return Result.OK();
                });
            }

            Deploy(Create(2), new Recipe(stages));

            // A peak of exactly two shows both threads were used and a third stage never ran
            // alongside them.
            Assert.Equal(2, maximum);
        }

        [Fact]
        public void UndoDeploy_UndoesInReverseOnceAndRaisesStartedThenUndoneWithTheFirstFlag()
        {
            var controller = Create();
            Deploy(controller, new Recipe(new[] { Record("a"), Record("b") }, new[] { Record("c") }));
            // Undo is checked after a full deployment of a, b and c. Calls is cleared so that only
            // undo entries remain.
            var events = new List<string>();
            var undone = new ManualResetEventSlim();
            var undoneAgain = new ManualResetEventSlim();
            controller.Notifications.UndoDeploymentStarted.Associate(DisposeStack, () => events.Add("started"));
            controller.Notifications.DeploymentUndone.Associate(DisposeStack, restart =>
            {
                events.Add($"undone {restart} {controller.State}");
                (undone.IsSet ? undoneAgain : undone).Set();
            });
            Calls.Clear();

            controller.UndoDeploy(true);
            // The second UndoDeploy must neither undo again nor raise another notification.
            controller.UndoDeploy(false);

            Assert.True(undone.Wait(5000));
            // The 200 ms wait shows that no second DeploymentUndone arrived.
            Assert.False(undoneAgain.Wait(200));
            Assert.Equal(new[] { "undo c", "undo b", "undo a" }, Calls);
            // The state is already Undeployed when the handler runs, and the flag is the true
            // passed by the first call.
            Assert.Equal(new[] { "started", "undone True Undeployed" }, events);
        }
    }
}
