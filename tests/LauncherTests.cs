using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelmeZa;
using BelmeZa.CommonInterface.Common;
using BelmeZa.Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in's scene and the console are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelmeZa.Tests
{
    public class LauncherTests
    {
        /// <summary>
        /// Scene objects that existed before this test; xUnit makes a new instance per test, so
        /// each test gets its own snapshot.
        /// </summary>
        private readonly List<GameObject> m_Before;

        public LauncherTests()
        {
            // PutResource assigns by path, so calling this again replaces the prefabs instead of
            // adding duplicates.
            Program.PutPrefabs();
            m_Before = Engine.Objects.ToList();
        }

        private static RDataLauncher Launcher(params string[] aPaths)
        {
            return Program.CreateLauncher(aPaths);
        }

        private List<GameObject> Created()
        {
            // The "(Clone)" filter drops the launcher's own GameObject and the RDataRunner object,
            // which are new but not instantiated copies.
            return Engine.Objects.Except(m_Before).Where(go => go.name.EndsWith("(Clone)")).ToList();
        }

        private static bool IsGone(Component aLauncher)
        {
            // Destroy removes the component from its GameObject's list, so the launcher counts as
            // gone once it is missing from that list.
            return !aLauncher.gameObject.GetComponents<Component>().Contains(aLauncher);
        }

        /// <summary>
        /// Runs frames until the launcher is gone, at most aBound; returns the console output.
        /// </summary>
        private static string RunUntilGone(Component aLauncher, Action aAfterFrame = null, int aBound = 50)
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console output goes to the buffer; the finally block restores the console even if a
            // frame throws.
            Console.SetOut(output);
            try
            {
                // Stops as soon as the launcher is gone, or after aBound frames for one that never
                // finishes.
                for (int i = 0; i < aBound && !IsGone(aLauncher); i++)
                {
                    Engine.Frame();
                    if (aAfterFrame != null)
                    {
                        aAfterFrame();
                    }
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void PreloadsAndCreatesAtStart()
        {
            // The paths include an empty one and one absent from Resources, and a null entry is
            // appended; only the two Cube entries are expected to produce clones, in list order.
            var launcher = Launcher("Cube", "", "Missing", "Cube");
            var rDatas = launcher.m_List.ToList();
            launcher.m_List.Add(null);
            var launched = new List<object>();
            int targetsLaunched = 0, obsoleteLaunched = 0;
            launcher.OnTargetLaunched += launched.Add;
            launcher.OnTargetsLaunched += l => targetsLaunched++;
            Action<object> onLaunched = l => obsoleteLaunched++;
#pragma warning disable 618
            AbstractLauncher<RData>.OnLaunched += onLaunched;
            var log = RunUntilGone(launcher);
            AbstractLauncher<RData>.OnLaunched -= onLaunched;
#pragma warning restore 618

            var created = Created();
            Assert.Equal(new[] { "Cube(Clone)", "Cube(Clone)" }, created.Select(go => go.name));
            Assert.All(created, go => Assert.Same(launcher.transform, go.transform.parent));
            Assert.Equal(new[] { "Cube", "Cube" }, launched.Select(t => ((Object)t).name));
            Assert.Equal(1, targetsLaunched);
            Assert.Equal(1, obsoleteLaunched);
            // The tag in the expected line is the launcher's closed generic type in its
            // Type.ToString form, put in brackets by TaggedLogger.
            Assert.Contains("[BelmeZa.AbstractLauncher`1[BelmeZa.RData]] RDataLauncher - instantiating Cube" + Environment.NewLine, log);
            Assert.Contains("RDataLauncher - instantiating Cube Complete!", log);
            // Checked on the copy, since the launcher is expected to leave every target null by
            // the end.
            Assert.All(rDatas, r => Assert.Null(r.target));
            Assert.True(IsGone(launcher));
        }

        [Fact]
        public void StartsOnDemandOnly()
        {
            var launcher = Launcher("Cube");
            // Set before the first Engine.Frame, because Start only runs on that frame.
            launcher.m_LoadOnStart = false;
            for (int i = 0; i < 3; i++)
            {
                Engine.Frame();
            }
            Assert.Null(launcher.m_List[0].target);
            Assert.Empty(Created());

#pragma warning disable 618
            launcher.StartLoading();
#pragma warning restore 618
            RunUntilGone(launcher);
            Assert.Single(Created());
            Assert.True(IsGone(launcher));
        }

        [Fact]
        public void WaitsOnDelayedSetup()
        {
            var launcher = Launcher("Slow", "Cube");
            bool slowDoneAtCube = false;
            // Runs when Cube is launched, so it records whether the Slow clone had finished its
            // three Updates by then.
            launcher.OnTargetLaunched += t => slowDoneAtCube = Created()[0].GetComponent<IDelayedAction>().IsCompleted;
            var progress = new List<string>();
            RunUntilGone(launcher, () => progress.Add(launcher.ProgressionLoading + "/" + launcher.CountObjectLoading));

            Assert.True(slowDoneAtCube);
            Assert.Equal(new[] { "Slow(Clone)", "Cube(Clone)" }, Created().Select(go => go.name));
            // One entry per frame, read after Engine.Frame, ending with the values left once the
            // launcher is gone.
            Assert.Equal(new[] { "0/2", "0/2", "-1/2", "0/2", "0/2", "0/2", "0/2", "2/0" }, progress);

            // An object whose actions report an error counts as ready and does not end the launch.
            var broken = Launcher("Cube", "Broken", "Cube");
            int createdAtEnd = 0;
            // Three clones under the launcher at completion means the Broken clone did not stop
            // the Cube after it.
            broken.OnTargetsLaunched += l => createdAtEnd = Created().Count(go => go.transform.parent == broken.transform);
            RunUntilGone(broken);
            Assert.Equal(3, createdAtEnd);
        }

        [Fact]
        public void ForcedDelayedStartsOneLoadAndCreatesOneObjectPerFrame()
        {
            var launcher = Launcher("Cube", "Cube", "Cube");
            launcher.m_ForceDelayed = true;
            var rDatas = launcher.m_List.ToList();
            var counts = new List<string>();
            RunUntilGone(launcher, () => counts.Add(rDatas.Count(r => r.target != null) + ":" + Created().Count));

            // Each entry is loaded targets, then clones, after a frame: one load finishes per
            // frame, then one clone appears per frame, then every target is dropped.
            Assert.Equal(new[] { "0:0", "1:0", "2:0", "3:0", "3:1", "3:2", "3:3", "0:3", "0:3" }, counts);
        }

        [Fact]
        public void ParentsAndKeepsAcrossSceneLoads()
        {
            var rooted = Launcher("Cube");
            rooted.m_AutoParent = false;
            rooted.m_SetDontDestroyable = true;
            RunUntilGone(rooted);
            var alone = Created().Single();
            Assert.Null(alone.transform.parent);
            // The clone has no parent but is kept, while the launcher object itself is not.
            Assert.True(Engine.IsKeptOnLoad(alone));
            Assert.False(Engine.IsKeptOnLoad(rooted.gameObject));

            var parented = Launcher("Cube");
            parented.m_SetDontDestroyable = true;
            RunUntilGone(parented);
            Assert.Same(parented.transform, Created().Last().transform.parent);
            // With auto parenting the clone's root is the launcher's GameObject, and that root is
            // kept.
            Assert.True(Engine.IsKeptOnLoad(parented.gameObject));
        }

        private class NullLoaderLauncher : AbstractLauncher<string>
        {
            protected override IDelayedLoader CreateLoader()
            {
                return null;
            }
        }

        [Fact]
        public void CustomLauncherWithoutLoaderLogsOnceAndNeverCompletes()
        {
            var launcher = new GameObject("Custom").AddComponent<NullLoaderLauncher>();
            bool completed = false;
            launcher.OnTargetsLaunched += l => completed = true;
            // Bounded to five frames, because this launcher is never expected to remove itself.
            var log = RunUntilGone(launcher, null, 5);

            // Across five frames the missing-loader error must appear on exactly one line.
            Assert.Single(log.Split('\n'), line => line.Contains("No delayedLoader specify"));
            Assert.False(completed);
            Assert.NotNull(launcher.GetComponent<NullLoaderLauncher>());
        }
    }
}
