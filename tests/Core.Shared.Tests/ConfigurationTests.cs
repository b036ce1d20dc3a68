/*
 * Tests loading, saving and cloning a configuration model through the JSON serializer, each test
 * working in a fresh folder under the temp path. The constructor creates the folder and Dispose
 * deletes it with its contents, and xUnit makes a new instance for every test, so no test sees
 * another's files. Load writes the given text to a fixed file name there and reads it back, with
 * or without allowing members that are missing from the JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Core.Shared.Interfaces.Configuration;
using Core.Shared.Utilities.Configuration;
using Xunit;

namespace Core.Shared.Tests
{
    public class ConfigurationTests : IDisposable
    {
        public class Inner
        {
            public int Number { get; set; } = 1;
        }

        /// <summary>
        /// The defaults (Name "default", Inner.Number 1, Items [1]) let the tests tell loaded
        /// values from untouched ones. OnLoaded records the path the loader passes in.
        /// </summary>
        public class TestConfiguration : ConfigurationModel
        {
            public string Name { get; set; } = "default";

            public Inner Inner { get; set; } = new Inner();

            public List<int> Items { get; set; } = new List<int> { 1 };

            public string LoadedFrom { get; private set; }

            public override void OnLoaded(string path)
            {
                LoadedFrom = path;
            }
        }

        private string Folder { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ConfigurationTests()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Every call overwrites the same file, so when a test loads twice, each load reads the
        /// JSON written just before it.
        /// </summary>
        private Core.Shared.Interfaces.Generics.Result<TestConfiguration> Load(string json, bool allowMissingMembers)
        {
            File.WriteAllText(Path.Combine(Folder, "Configuration.json"), json);

            return ConfigurationJsonSerializer.LoadJson<TestConfiguration>(Folder, "Configuration.json", allowMissingMembers);
        }

        [Fact]
        public void LoadJson_CompleteFile_LoadsAndCallsOnLoadedWithTheFolder()
        {
            var result = Load("{ \"Name\": \"x\", \"Inner\": { \"Number\": 5 }, \"Items\": [ 7 ] }", false);

            Assert.True(result.Succeeded);
            Assert.Equal("x", result.Value.Name);
            Assert.Equal(5, result.Value.Inner.Number);
            Assert.Equal(new[] { 7 }, result.Value.Items);
            // OnLoaded receives the folder, not the full file path.
            Assert.Equal(Folder, result.Value.LoadedFrom);
        }

        [Fact]
        public void LoadJson_MissingOrInvalidFile_Fails()
        {
            Assert.False(ConfigurationJsonSerializer.LoadJson<TestConfiguration>(Folder, "Missing.json", true).Succeeded);
            // Truncated JSON fails even when missing members are allowed.
            Assert.False(Load("{ \"Name\": ", true).Succeeded);
        }

        [Fact]
        public void LoadJson_FileLackingAMember_FailsUnlessMissingMembersAreAllowed()
        {
            // Inner lacks Number, while Items is empty but present, so Number is the only missing
            // member.
            const string json = "{ \"Name\": \"x\", \"Inner\": { }, \"Items\": [ ] }";

            var refused = Load(json, false);
            var allowed = Load(json, true);

            Assert.False(refused.Succeeded);
            Assert.Contains("Number", refused.Message);
            Assert.True(allowed.Succeeded);
            // With missing members allowed, Number keeps its default of 1.
            Assert.Equal(1, allowed.Value.Inner.Number);
        }

        [Fact]
        public void SaveJson_WritesOnlyAChangedValue()
        {
            var original = new TestConfiguration();
            var unchanged = original.CloneTo<TestConfiguration>();
            var changed = original.CloneTo<TestConfiguration>();
            changed.Name = "changed";
            var folder = Path.Combine(Folder, "Saved");

            // The unchanged copy equals original, so nothing is written and the folder is not even
            // created. The changed copy differs in Name, so the second save creates both the
            // folder and the file.
            ConfigurationJsonSerializer.SaveJson(unchanged, folder, original, "Configuration.json");
            Assert.False(Directory.Exists(folder));
            ConfigurationJsonSerializer.SaveJson(changed, folder, original, "Configuration.json");

            var saved = ConfigurationJsonSerializer.LoadJson<TestConfiguration>(folder, "Configuration.json", false);
            Assert.Equal("changed", saved.Value.Name);
        }

        [Fact]
        public void CloneTo_GivesAnIndependentCopy()
        {
            var original = new TestConfiguration { Items = new List<int> { 1, 2 } };

            var clone = original.CloneTo<TestConfiguration>();
            // Changing the clone's nested object and its list leaves the original as it was, which
            // shows the clone copies them rather than sharing them.
            clone.Inner.Number = 9;
            clone.Items.Add(3);

            Assert.Equal(new[] { 1, 2, 3 }, clone.Items);
            Assert.Equal(1, original.Inner.Number);
            Assert.Equal(new[] { 1, 2 }, original.Items);
        }
    }
}
