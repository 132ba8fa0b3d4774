using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace WelviLin.Desktop.Backend;

/// <summary>One content held by two or more files.</summary>
public sealed record DuplicateGroup(string Sha256, long SizeBytes, IReadOnlyList<string> Paths);

/// <summary>Finds files of identical content in a folder and its subfolders.</summary>
public static class DuplicateScanner
{
    /// <summary>Groups the duplicates, largest size first; empty and unreadable files are left out.</summary>
    public static IReadOnlyList<DuplicateGroup> Scan(string folder, CancellationToken token)
    {
        var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
        var groups = new List<DuplicateGroup>();

        // Only files of one length can share content, so only those are hashed.
        var sameLength = new DirectoryInfo(folder).EnumerateFiles("*", options)
            .Where(file =>
            {
                token.ThrowIfCancellationRequested();
                return file.Length > 0;
            })
            .GroupBy(file => file.Length)
            .Where(files => files.Count() > 1);

        foreach (var files in sameLength)
        {
            var byHash = new Dictionary<string, List<string>>();
            foreach (var file in files)
            {
                token.ThrowIfCancellationRequested();
                string hash;
                try
                {
                    using var stream = file.OpenRead();
                    hash = Convert.ToHexStringLower(SHA256.HashData(stream));
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                    continue;
                }

                if (!byHash.TryGetValue(hash, out var paths))
                {
                    byHash[hash] = paths = new List<string>();
                }

                paths.Add(file.FullName);
            }

            groups.AddRange(byHash
                .Where(pair => pair.Value.Count > 1)
                .Select(pair => new DuplicateGroup(pair.Key, files.Key, pair.Value)));
        }

        return groups.OrderByDescending(group => group.SizeBytes).ToList();
    }
}
