using System;
using System.IO;
using System.Reflection;
using Core.Shared.Interfaces.Configuration;
using Core.Shared.Interfaces.Generics;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Core.Shared.Utilities.Configuration
{
    /// <summary>
    /// Loads and saves configuration and session files as JSON.
    /// </summary>
    public static class ConfigurationJsonSerializer
    {
        #region Interface

        /// <summary>
        /// Fails on a missing, unreadable or invalid file and, unless allowMissingMembers, on a file
        /// that lacks a member of T. On success OnLoaded is called with folderPath.
        /// </summary>
        public static Result<T> LoadJson<T>(string folderPath, string fileName, bool allowMissingMembers) where T : ConfigurationModel
        {
            var filePath = Path.Combine(folderPath, fileName);

            if (!File.Exists(filePath))
            {
                return Result.Failed($"{filePath} does not exist.");
            }

            T value;

            try
            {
                value = JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath), CreateSettings(allowMissingMembers));
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is JsonException)
            {
                return Result.Failed($"{filePath} could not be loaded: {exception.Message}");
            }

            if (value == null)
            {
                return Result.Failed($"{filePath} is empty.");
            }

            value.OnLoaded(folderPath);

            return Result.OK(value);
        }

        /// <summary>
        /// Writes value as indented JSON, creating the folder, only when it differs from
        /// originalValue.
        /// </summary>
        public static void SaveJson<T>(T value, string folderPath, T originalValue, string fileName)
        {
            var json = JsonConvert.SerializeObject(value, Formatting.Indented);

            if (json == JsonConvert.SerializeObject(originalValue, Formatting.Indented))
            {
                return;
            }

            Directory.CreateDirectory(folderPath);

            File.WriteAllText(Path.Combine(folderPath, fileName), json);
        }

        #endregion

        #region Helpers

        private static JsonSerializerSettings CreateSettings(bool allowMissingMembers)
        {
            return new JsonSerializerSettings
                   {
                       ObjectCreationHandling = ObjectCreationHandling.Replace,
                       ContractResolver = allowMissingMembers ? new DefaultContractResolver() : new AllMembersRequiredContractResolver()
                   };
        }

        /// <summary>
        /// Makes every writable member required, so a file that lacks one fails to load.
        /// </summary>
        private sealed class AllMembersRequiredContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);

                if (property.Writable)
                {
                    property.Required = Required.AllowNull;
                }

                return property;
            }
        }

        #endregion
    }
}
