using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Braledor.Services.AdvancedRetrieve.Utilities
{
    /// <summary>
    /// Shared utilities for file-based IPC between Quick Settings and Advanced Retrieve.
    /// </summary>
    public static class IpcUtilities
    {
        /// <summary>
        /// Default JSON serializer settings for IPC operations.
        /// </summary>
        public static JsonSerializerSettings DefaultJsonSettings => new JsonSerializerSettings
        {
        };

        /// <summary>
        /// Creates the base, request and response directories if they do not exist.
        /// </summary>
        public static void EnsureIpcDirectoriesExist(string baseDirectory, string requestDirectory, string responseDirectory)
        {
            try
            {
                if (!Directory.Exists(baseDirectory))
                {
                    Directory.CreateDirectory(baseDirectory);
                }

                if (!Directory.Exists(requestDirectory))
                {
                    Directory.CreateDirectory(requestDirectory);
                }

                if (!Directory.Exists(responseDirectory))
                {
                    Directory.CreateDirectory(responseDirectory);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes an object to a JSON file asynchronously.
        /// </summary>
        public static Task WriteJsonToFileAsync<T>(T obj, string filePath, JsonSerializerSettings? settings = null)
        {
            return WriteJsonToFileAsync(obj, filePath, settings, CancellationToken.None);
        }

        public static async Task WriteJsonToFileAsync<T>(T obj, string filePath, JsonSerializerSettings? settings, CancellationToken cancellationToken)
        {
            try
            {
                var directory = Path.GetDirectoryName(filePath);
                Directory.CreateDirectory(directory);

                var json = JsonConvert.SerializeObject(obj, settings ?? DefaultJsonSettings);
                
                await Task.Run(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    File.WriteAllText(filePath, json);
                }, cancellationToken);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads an object from a JSON file asynchronously.
        /// </summary>
        public static Task<T> ReadJsonFromFileAsync<T>(string filePath, JsonSerializerSettings? settings = null)
        {
            return ReadJsonFromFileAsync<T>(filePath, settings, CancellationToken.None);
        }

        public static async Task<T> ReadJsonFromFileAsync<T>(string filePath, JsonSerializerSettings? settings, CancellationToken cancellationToken)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException($"JSON file not found: {filePath}");
                }

                var json = await Task.Run(() =>
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    return File.ReadAllText(filePath);
                }, cancellationToken);

                var result = JsonConvert.DeserializeObject<T>(json, settings ?? DefaultJsonSettings);
                if (result == null)
                {
                    throw new InvalidOperationException($"Deserialized object is null.");
                }

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Waits for a file to exist with a timeout.
        /// </summary>
        /// <param name="filePath">The file path to wait for.</param>
        /// <param name="timeout">The maximum time to wait.</param>
        /// <returns>True if the file exists, false if timeout occurred.</returns>
        public static async Task<bool> WaitForFileWithTimeoutAsync(string filePath, TimeSpan timeout)
        {
            return await WaitForFileWithTimeoutAsync(filePath, timeout, CancellationToken.None);
        }

        public static async Task<bool> WaitForFileWithTimeoutAsync(string filePath, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var startTime = DateTime.Now;
            while (!File.Exists(filePath))
            {
                if (DateTime.Now - startTime > timeout)
                {
                    return false;
                }

                cancellationToken.ThrowIfCancellationRequested();
                await Task.Delay(100, cancellationToken);
            }

            return true;
        }

        /// <summary>
        /// Deletes a file if it exists, ignoring errors.
        /// </summary>
        public static void SafeDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception)
            {
                // Ignore deletion errors
            }
        }
    }
}
