/*
 * Runs Plugin on the example prefabs and checks its log and the two processors' answers. The
 * static constructor makes the only two Awake calls, before and after ServersideQoL is loaded, and
 * keeps each call's output apart. Facts that change the shared static settings set them back at
 * the end.
 */
using System;
using System.IO;
using ServersideQoL;
using ServersideQoL.AutoStore;
using ServersideQoL.Processors;
using UnityEngine;
using Xunit;
using static NoVehicleAutoStore.Example.Program;

namespace NoVehicleAutoStore.Tests
{
    public class PluginTests
    {
        private static readonly StringWriter Log = new StringWriter();
        /// <summary>
        /// MissingLog holds what the first Awake wrote, and LoadLog only what Load's Awake added
        /// after it.
        /// </summary>
        private static readonly string MissingLog, LoadLog;

        // Awake runs once before ServersideQoL is loaded, then with it and the config file.
        static PluginTests()
        {
            Console.SetOut(Log);
            new GameObject("BepInEx").AddComponent<Plugin>();
            MissingLog = Log.ToString();
            Directory.CreateDirectory("BepInEx/config");
            // Written before Load so that the ConfigFile built in the second Awake reads
            // ExcludeFromAutoSort as false.
            File.WriteAllText("BepInEx/config/elralix.NoVehicleAutoStore.cfg", "[General]\nExcludeFromAutoSort = false");
            Load();
            LoadLog = Log.ToString().Substring(MissingLog.Length);
        }

        private static bool Registry(GameObject prefab) =>
            new ContainerRegistryProcessor().InitializePrefabInfoInternal(new PrefabInfo(prefab));

        private static bool Sort(GameObject prefab) =>
            new ContainerProcessor().InitializePrefabInfoInternal(new PrefabInfo(prefab));

        [Fact]
        public void LoadLogsOneLineWithTheConfiguredSettings() =>
            Assert.Equal("[Info   :No Vehicle AutoStore] Автосбор ServersideQoL отключён: телеги да, корабли да, сортировка нет." +
                         Environment.NewLine, LoadLog);

        [Fact]
        public void CartIsLeftOutOfPickupAndLoggedOnce()
        {
            // The cart's Container sits on an inactive child, which Processor's own check finds
            // because it includes inactive children; calling twice shows the log line is not
            // repeated.
            Assert.False(Registry(Prefabs().Cart));
            Assert.False(Registry(Prefabs().Cart));
            Assert.Single(Log.ToString().Split('\n'), line => line.EndsWith("Cart: исключён из автоподбора."));
        }

        [Fact]
        public void ShipIsLeftOutOfPickup() => Assert.False(Registry(Prefabs().Ship));

        [Fact]
        public void SortingFollowsExcludeFromAutoSort()
        {
            Assert.True(Sort(Prefabs().Cart));
            // Changed in place and set back afterwards, since the other facts read the same static
            // entry.
            Plugin.ExcludeFromAutoSort.Value = true;
            Assert.False(Sort(Prefabs().Cart));
            Plugin.ExcludeFromAutoSort.Value = false;
        }

        [Fact]
        public void SwitchedOffVehicleKeepsItsAnswer()
        {
            Plugin.ExcludeCarts.Value = Plugin.ExcludeShips.Value = false;
            Assert.True(Registry(Prefabs().Cart));
            Assert.True(Registry(Prefabs().Ship));
            Plugin.ExcludeCarts.Value = Plugin.ExcludeShips.Value = true;
        }

        [Fact]
        public void WithoutServersideQoLAwakeOnlyWarns() =>
            Assert.StartsWith("[Warning", MissingLog);

        [Fact]
        public void OtherAnswersAreKept()
        {
            var prefabs = Prefabs();
            Assert.False(Registry(prefabs.Rock));
            // The base Processor still answers true for the cart, while Registry on the same
            // prefab gives false in the other facts.
            Assert.True(new Processor().InitializePrefabInfoInternal(new PrefabInfo(prefabs.Cart)));
            Assert.True(Registry(prefabs.Chest));
            Assert.True(Sort(prefabs.Chest));
        }
    }
}
