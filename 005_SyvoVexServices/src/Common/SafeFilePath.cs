/*
 * Builds a file path under a directory from a prefix, a variable name part, a suffix and an
 * extension, keeping the whole path within 259 characters. The prefix, suffix and variable part
 * are sanitized first; the directory and extension are used as given. The variable part is kept
 * whole if it fits, cut to the room left if at least 12 characters remain, and otherwise replaced
 * by an 8-digit hash of itself, with prefix and suffix dropped too when even the hash lacks room.
 */
using System;
using System.IO;
using System.Text;

namespace SyvoVex.Services.Common
{
    /// <summary>
    /// Builds Windows-safe export paths.
    /// </summary>
    public static class SafeFilePath
    {
        // Windows MAX_PATH is 260 characters including the terminating null.
        private const int MaxFullPathLength = 259;
        /// <summary>
        /// Shortest readable variable part worth keeping; below this the part is replaced by its
        /// hash.
        /// </summary>
        private const int MinVariablePartLength = 12;
        /// <summary>
        /// Length of the ShortHash output, which is eight hex digits.
        /// </summary>
        private const int HashLength = 8;

        public static string Build(string directory, string prefix, string variablePart, string suffix, string extension)
        {
            if (string.IsNullOrWhiteSpace(directory))
                throw new ArgumentException("Directory must be provided.", nameof(directory));

            prefix = Sanitize(prefix ?? string.Empty);
            suffix = Sanitize(suffix ?? string.Empty);
            extension = extension ?? string.Empty;

            var sanitized = Sanitize(variablePart ?? string.Empty);

            // Room left for the variable part, counting one separator character. Example: a
            // 200-character directory, a 10-character prefix, a 5-character suffix and ".pdf" give
            // 259 - 220 = 39.
            var remaining = MaxFullPathLength - (directory.Length + 1 + prefix.Length + suffix.Length + extension.Length);
            if (remaining >= sanitized.Length)
                return Path.Combine(directory, prefix + sanitized + suffix + extension);

            // With 39 left and a 50-character part, the first 39 characters are kept, and trimming
            // trailing dots and spaces can shorten them further.
            if (remaining >= MinVariablePartLength)
            {
                LoggerService.LogInfo($"SafeFilePath: truncating name part from {sanitized.Length} to {remaining} characters.");
                return Path.Combine(directory, prefix + TrimTail(sanitized.Substring(0, remaining)) + suffix + extension);
            }

            // The hash is taken over the whole sanitized part, so the same input always yields the
            // same file name.
            var hash = ShortHash(sanitized);
            LoggerService.LogInfo($"SafeFilePath: name part replaced with hash '{hash}' to fit the path limit.");

            // With fewer than 8 characters left, prefix and suffix are dropped as well, leaving
            // only the hash and the extension.
            if (remaining < HashLength)
                return Path.Combine(directory, hash + extension);

            return Path.Combine(directory, prefix + hash + suffix + extension);
        }

        /// <summary>
        /// Replaces invalid file name characters and strips tail characters Windows does not allow.
        /// </summary>
        public static string Sanitize(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            var invalidChars = Path.GetInvalidFileNameChars();
            var builder = new StringBuilder(value.Length);
            foreach (var character in value)
            {
                // Each invalid character becomes one underscore, so only the tail trim can change
                // the length.
                builder.Append(Array.IndexOf(invalidChars, character) >= 0 ? '_' : character);
            }

            return TrimTail(builder.ToString());
        }

        // Windows silently strips trailing dots and spaces from file names.
        private static string TrimTail(string value)
        {
            return value.TrimEnd('.', ' ');
        }

        private static string ShortHash(string value)
        {
            // 32-bit FNV-1a over the UTF-16 characters; unchecked lets the multiply wrap modulo
            // 2^32, and "x8" pads the result to eight lowercase hex digits.
            unchecked
            {
                const uint fnvPrime = 16777619u;
                var hash = 2166136261u;
                foreach (var character in value)
                {
                    hash = (hash ^ character) * fnvPrime;
                }
                return hash.ToString("x8");
            }
        }
    }
}
