using System.Collections;
using System.Threading;
using TeldaLio;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    public class EngineTests : Player
    {
        [Fact]
        public void CoroutineWaitsSimulatedSeconds()
        {
            var sdk = new GameObject("MMWrapperBS");
            GenericGameObject generic = sdk.AddComponent<GenericGameObject>();
            bool done = false;
            generic.StartCoRoutine(WaitThen(2f, () => done = true));

            Engine.RunSeconds(1.9f);
            Assert.False(done);
            Engine.RunSeconds(0.2f);
            Assert.True(done);
        }

        [Fact]
        public void BackgroundWorkComesBackToTheMainThread()
        {
            new GameObject("MMWrapperBS").AddComponent<ThreadingUtils>();
            int mainThread = Thread.CurrentThread.ManagedThreadId;
            int workedOn = 0, cameBackOn = 0;
            ThreadingUtils.RunOnBackgroundQueue(() =>
            {
                workedOn = Thread.CurrentThread.ManagedThreadId;
                ThreadingUtils.RunOnForegroundQueue(() => cameBackOn = Thread.CurrentThread.ManagedThreadId);
            });

            Assert.True(RunUntilReal(() => cameBackOn != 0, 5f));
            Assert.NotEqual(mainThread, workedOn);
            Assert.Equal(mainThread, cameBackOn);
        }

        static IEnumerator WaitThen(float seconds, System.Action then)
        {
            yield return new WaitForSeconds(seconds);
            then();
        }
    }
}
